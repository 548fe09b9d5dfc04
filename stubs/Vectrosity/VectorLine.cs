// Stand-in for Vectrosity (line renderer): a VectorLine keeps its points and style on a RectTransform object; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }

    public enum Joins { Fill, Weld, None }

    public class VectorLine
    {
        public string name;
        public List<Vector2> points2;
        public List<Vector3> points3;
        public Texture texture;
        public float lineWidth;
        public LineType lineType;
        public Joins joins;
        // The line's colour is that of the Graphic its object carries, so alpha tweens on the object fade it.
        public Color color { get => graphic.color; set => graphic.color = value; }
        Graphic graphic;
        public int layer;
        public RectTransform rectTransform;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType)
        {
            points2 = points;
            Setup(name, null, width, lineType);
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width)
        {
            points3 = points;
            Setup(name, texture, width, LineType.Discrete);
        }

        void Setup(string lineName, Texture lineTexture, float width, LineType type)
        {
            name = lineName;
            texture = lineTexture;
            lineWidth = width;
            lineType = type;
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
