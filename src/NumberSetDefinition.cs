/*
 * Holds serializable lists of numbers, unlock values and per-shape level numbers, each starting
 * empty so none is null after construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NumberSetDefinition
{
    public List<int> Numbers = new List<int>();
    public List<int> UnlockValues = new List<int>();

    public List<int> SquareLevels = new List<int>();
    public List<int> RectangleLevels = new List<int>();
    public List<int> TriangleLevels = new List<int>();
    public List<int> CircleLevels = new List<int>();
}
