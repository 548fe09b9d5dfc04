/*
 * Sets the tutorial tile labels from Numbers at the start, turn and update steps of the animation.
 * Values and Numbers are paired by index, so Numbers needs at least as many entries as Values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialAnimation : MonoBehaviour
{   
    public List<Shapes> ShapeOrder;
    public List<Text> Values;
    public List<float> Numbers;

    public void SetUpValues()
    {
        for (int i = 0; i < Values.Count; i++)
        {
            Values[i].text = Numbers[i].ToString();
        }
    }

    public void AnimationStart()
    {
        SetUpValues();
    } 

    public void AnimationTurn()
    {
        for (int i = 0; i < Values.Count; i++)
        {
            // Each label shows its number divided by ten and floored: 25 becomes 2.
            Values[i].text = Mathf.Floor(Numbers[i] / 10).ToString();
        }
    }

    public void AnimationUpdate()
    {
        // In the group tutorial the last label is doubled; otherwise the second label shows the
        // first number's turned value doubled, so a first number of 25 gives 4.
        if (GameObject.Find("GameController").GetComponent<GameManager>().GameType == GameManager.GameTypes.GroupTutorial)
        {
            Values[Values.Count - 1].text = (Numbers[Values.Count - 1] * 2).ToString();    
        }
        else
        {
            Values[1].text = (Mathf.Floor(Numbers[0] / 10) * 2).ToString(); 
        }            
    }
}
