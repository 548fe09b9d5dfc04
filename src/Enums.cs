/*
 * Defines the game-wide enumerations: input gesture states, tile shapes, number sets, swap
 * directions, evaluation triggers and skins. Up and Down have the values 0 and 1, which
 * TutorialManager compares against a float toggle.
 */
using UnityEngine;

public enum InputTypes
{
    Idle,
    SwapDown,
    SwapUp,
    GroupPreparing,
    Grouping,
    Edge,
    DoubleTap
}

public enum Shapes
{
    None,
    Square,
    Rectangle,
    Triangle,
    Circle
}

public enum NumberSets
{
    Standard,
    OddSet
}

public enum Directions
{
    Up,
    Down
}

public enum EvaluationTypes
{
    None,
    SpawnActivated,
    ControlActivated,
    EdgeActivated
}

public enum Skins
{
    None,
    Contrast,
    Kueh,
    Sepia,
    Wireframe,
    Rebeka,
    Animal,
    Karasawa,
    Quavolia,
    Obveren,
    Telvarel,
    BlueSky
}
