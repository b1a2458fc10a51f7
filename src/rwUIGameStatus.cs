/*
 * Shows game status text and keeps a stack of text colours, whose bottom entry is the colour the
 * text had at start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class rwUIGameStatus : rwUIBase 
{
    protected rwUIDropText text;

    private Stack<Color> colorStack = new Stack<Color>();

    protected override void OnStart()
    {
        base.OnStart();
        text = GetComponentInChildren<rwUIDropText>();
        colorStack.Push(text.GetColor());
    }

    public void SetText(string inText)
    {
        text.ChangeText(inText);
    }

    public void PushColor(Color inColor)
    {
        colorStack.Push(inColor);
        text.ChangeColor(inColor);
    }

    public void PopColor()
    {
        // The bottom colour is never popped, so extra PopColor calls keep restoring the starting
        // colour instead of emptying the stack.
        if(colorStack.Count > 1)
        {
            colorStack.Pop();
        }

        text.ChangeColor(colorStack.Peek());
    }
}
