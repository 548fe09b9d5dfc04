// Stand-in for Vectrosity (line renderer): a VectorLine owns a RectTransform object whose Graphic holds its colour; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Vectrosity
{
    public enum LineType { Continuous }

    public enum Joins { Weld }

    public class VectorLine
    {
        public Texture texture;
        public Joins joins;
        // The line's colour is that of the Graphic its object carries, so alpha tweens on the object fade it.
        public Color color { get => graphic.color; set => graphic.color = value; }
        Graphic graphic;
        public int layer;
        public RectTransform rectTransform;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType)
        {
            Setup(name);
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width)
        {
            this.texture = texture;
            Setup(name);
        }

        void Setup(string lineName)
        {
            // Lines live under one shared canvas object, as the line renderer sets them up.
            GameObject canvas = GameObject.Find("VectorCanvas");
            if (canvas == null)
            {
                canvas = new GameObject("VectorCanvas", typeof(RectTransform));
                canvas.AddComponent<Canvas>();
            }
            var line = new GameObject(lineName, typeof(RectTransform));
            rectTransform = line.GetComponent<RectTransform>();
            rectTransform.SetParent(canvas.transform, false);
            graphic = line.AddComponent<Graphic>();
        }

        public void Draw() { }

        public void Draw3DAuto() { }
    }
}
