/*
 * Spawns short-lived 3D wireframe outlines under a Tower object and animates them with LeanTween.
 * A caller passes a shape, a local position and a delay to CreateRipple or CreateSepiaRipple. Each
 * one starts a coroutine that waits, picks one of the hard-coded point lists by shape (and, for
 * CreateRipple, by the current skin), and hands that list to SpawnRipple. SpawnRipple builds a
 * Vectrosity line from the points, colours it from the SkinManager's current skin data, parents it
 * under Tower and returns it so the coroutine can attach scale, move and fade tweens. Each spawned
 * line gets exactly one tween with setDestroyOnComplete, so every line removes its own GameObject
 * when that tween ends. Tower, RippleMaterial and a SkinManager on the same GameObject must all be
 * present before the first ripple spawns.
 */
using Vectrosity;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Most point lists are written as endpoint pairs, which is why a shared corner appears twice in a
/// row. Every position, whether from a list or passed in by a caller, ends up in Tower's local
/// space because SpawnRipple parents each line there.
/// </summary>
public class Ripple : MonoBehaviour
{
    /// <summary>
    /// Cached in Start from the same GameObject. Its CurrentSkinData drives both the skin check in
    /// C_CreateRipple and the line colour in SpawnRipple, and both are read when a ripple spawns,
    /// not when it is requested.
    /// </summary>
    SkinManager skinManager;

    /// <summary>
    /// Parent of every spawned line, so ripple positions and the fixed sepia z values are in
    /// Tower's local space. Hidden in the inspector but still serialized; if it is unassigned,
    /// SpawnRipple throws at SetParent.
    /// </summary>
    [HideInInspector]
    public GameObject Tower;

    /// <summary>
    /// Only its mainTexture is used, as the texture of every line; SpawnRipple throws if this field
    /// is unassigned.
    /// </summary>
    [HideInInspector]
    public Material RippleMaterial;

    /// <summary>
    /// Default square: two square faces of half-width 0.625 at z -0.25 and z 0.25, plus edges
    /// joining their corners, which together draw a 1.25 × 1.25 × 0.5 box outline.
    /// </summary>
    List<Vector3> SquareRipple = new List<Vector3>()
    {
        new Vector3(-0.625f, -0.625f, -0.25f), new Vector3(-0.625f, 0.625f, -0.25f), new Vector3(-0.625f, 0.625f, -0.25f), new Vector3(0.625f, 0.625f, -0.25f), new Vector3(0.625f, 0.625f, -0.25f), new Vector3(0.625f, -0.625f, -0.25f),
        new Vector3(0.625f, -0.625f, -0.25f), new Vector3(-0.625f, -0.625f, -0.25f),

        new Vector3(0.625f, -0.625f, 0.25f), new Vector3(0.625f, 0.625f, 0.25f), new Vector3(0.625f, 0.625f, 0.25f), new Vector3(-0.625f, 0.625f, 0.25f), new Vector3(-0.625f, 0.625f, 0.25f), new Vector3(-0.625f, -0.625f, 0.25f),
        new Vector3(-0.625f, -0.625f, 0.25f), new Vector3(0.625f, -0.625f, 0.25f),

        new Vector3(0.625f, 0.625f, -0.25f), new Vector3(0.625f, 0.625f, 0.25f),
        new Vector3(0.625f, -0.625f, 0.25f), new Vector3(0.625f, -0.625f, -0.25f),
        new Vector3(-0.625f, -0.625f, 0.25f), new Vector3(-0.625f, -0.625f, -0.25f),
        new Vector3(-0.625f, -0.625f, 0.25f), new Vector3(-0.625f, 0.625f, 0.25f),

        new Vector3(-0.625f, 0.625f, 0.25f), new Vector3(-0.625f, 0.625f, -0.25f),
        new Vector3(-0.625f, 0.625f, -0.25f), new Vector3(-0.625f, -0.625f, -0.25f),
        new Vector3(-0.625f, -0.625f, -0.25f), new Vector3(-0.625f, -0.625f, 0.25f),
        new Vector3(0.625f, 0.625f, -0.25f), new Vector3(-0.625f, 0.625f, -0.25f), new Vector3(-0.625f, 0.625f, 0.25f), new Vector3(0.625f, 0.625f, 0.25f),
        new Vector3(0.625f, 0.625f, 0.25f), new Vector3(0.625f, 0.625f, -0.25f),
    };

    /// <summary>
    /// Same layout as SquareRipple but stretched to half-width 0.938 in x, giving a box outline
    /// about 1.876 × 1.25 × 0.5.
    /// </summary>
    List<Vector3> RectangleRipple = new List<Vector3>()
    {
        new Vector3(-0.938f, -0.625f, -0.25f), new Vector3(-0.938f, 0.625f, -0.25f), new Vector3(-0.938f, 0.625f, -0.25f), new Vector3(0.938f, 0.625f, -0.25f), new Vector3(0.938f, 0.625f, -0.25f), new Vector3(0.938f, -0.625f, -0.25f), new Vector3(0.938f, -0.625f, -0.25f),
        new Vector3(-0.938f, -0.625f, -0.25f),

        new Vector3(0.938f, -0.625f, 0.25f), new Vector3(0.938f, 0.625f, 0.25f), new Vector3(0.938f, 0.625f, 0.25f), new Vector3(-0.938f, 0.625f, 0.25f), new Vector3(-0.938f, 0.625f, 0.25f), new Vector3(-0.938f, -0.625f, 0.25f), new Vector3(-0.938f, -0.625f, 0.25f),
        new Vector3(0.938f, -0.625f, 0.25f),

        new Vector3(-0.938f, 0.625f, 0.25f), new Vector3(-0.938f, 0.625f, -0.25f), new Vector3(-0.938f, -0.625f, -0.25f), new Vector3(-0.938f, -0.625f, 0.25f), 
        new Vector3(0.938f, 0.625f, -0.25f), new Vector3(0.938f, 0.625f, 0.25f), new Vector3(0.938f, -0.625f, 0.25f), new Vector3(0.938f, -0.625f, -0.25f), new Vector3(0.938f, -0.625f, -0.25f),
    };

    /// <summary>
    /// Default triangle: corners (0, 0.325), (0.635, -0.628) and (-0.614, -0.628) repeated at z
    /// about -0.813 and -0.313, with three edges joining the two faces. The set is off-centre in y
    /// and z, which the shift in the Triangle case of C_CreateRipple offsets.
    /// </summary>
    List<Vector3> TriangleRipple = new List<Vector3>()
    {
        new Vector3(0.000f, 0.325f, -0.813f), new Vector3(0.635f, -0.628f, -0.812f), new Vector3(0.635f, -0.628f, -0.812f), new Vector3(-0.614f, -0.628f, -0.813f),
        new Vector3(-0.614f, -0.628f, -0.813f), new Vector3(0.000f, 0.325f, -0.813f),
        new Vector3(0.000f, 0.325f, -0.313f), new Vector3(-0.614f, -0.628f, -0.313f),
        new Vector3(-0.614f, -0.628f, -0.313f), new Vector3(0.635f, -0.628f, -0.312f), new Vector3(0.635f, -0.628f, -0.312f),
        new Vector3(0.000f, 0.325f, -0.313f), new Vector3(0.000f, 0.325f, -0.313f), new Vector3(0.000f, 0.325f, -0.813f),
        new Vector3(-0.614f, -0.628f, -0.813f), new Vector3(-0.614f, -0.628f, -0.313f),
        new Vector3(0.635f, -0.628f, -0.812f), new Vector3(0.635f, -0.628f, -0.312f)
    };

    /// <summary>
    /// Default circle: two rings of radius about 0.625, one at z -0.299 and one at z 0.199, with no
    /// points at any depth between them.
    /// </summary>
    List<Vector3> CircleRipple = new List<Vector3>()
    {
        new Vector3(-0.117f, 0.614f, -0.299f), new Vector3(-0.039f, 0.624f, -0.299f),
        new Vector3(-0.117f, 0.614f, -0.299f), new Vector3(-0.193f, 0.594f, -0.299f), 
        new Vector3(-0.266f, 0.566f, -0.299f), new Vector3(-0.193f, 0.594f, -0.299f),
        new Vector3(-0.335f, 0.528f, -0.299f), new Vector3(-0.266f, 0.566f, -0.299f),
        new Vector3(-0.335f, 0.528f, -0.299f), new Vector3(-0.398f, 0.482f, -0.299f), 
        new Vector3(-0.456f, 0.428f, -0.299f), new Vector3(-0.398f, 0.482f, -0.299f),
        new Vector3(-0.456f, 0.428f, -0.299f), new Vector3(-0.506f, 0.367f, -0.299f), new Vector3(-0.506f, 0.367f, -0.299f),
        new Vector3(-0.548f, 0.301f, -0.299f), new Vector3(-0.581f, 0.230f, -0.299f), new Vector3(-0.548f, 0.301f, -0.299f), 
        new Vector3(-0.605f, 0.155f, -0.299f), new Vector3(-0.581f, 0.230f, -0.299f), new Vector3(-0.620f, 0.078f, -0.299f), 
        new Vector3(-0.605f, 0.155f, -0.299f), new Vector3(-0.620f, 0.078f, -0.299f), new Vector3(-0.625f, 0.000f, -0.299f), 
        new Vector3(-0.620f, -0.078f, -0.299f), new Vector3(-0.625f, 0.000f, -0.299f), new Vector3(-0.620f, -0.078f, -0.299f), 
        new Vector3(-0.605f, -0.155f, -0.299f), new Vector3(-0.605f, -0.155f, -0.299f), new Vector3(-0.581f, -0.23f, -0.299f), 
        new Vector3(-0.581f, -0.23f, -0.299f), new Vector3(-0.548f, -0.301f, -0.299f), new Vector3(-0.506f, -0.367f, -0.299f), 
        new Vector3(-0.548f, -0.301f, -0.299f), new Vector3(-0.456f, -0.428f, -0.299f), new Vector3(-0.506f, -0.367f, -0.299f), 
        new Vector3(-0.456f, -0.428f, -0.299f), new Vector3(-0.398f, -0.482f, -0.299f), new Vector3(-0.335f, -0.528f, -0.299f), 
        new Vector3(-0.398f, -0.482f, -0.299f), new Vector3(-0.335f, -0.528f, -0.299f), new Vector3(-0.398f, -0.482f, -0.299f), 
        new Vector3(-0.335f, -0.528f, -0.299f), new Vector3(-0.266f, -0.566f, -0.299f), new Vector3(-0.193f, -0.594f, -0.299f), 
        new Vector3(-0.266f, -0.566f, -0.299f), new Vector3(-0.117f, -0.614f, -0.299f), new Vector3(-0.193f, -0.594f, -0.299f), 
        new Vector3(-0.117f, -0.614f, -0.299f), new Vector3(-0.039f, -0.624f, -0.299f), new Vector3(0.039f, -0.624f, -0.299f), 
        new Vector3(-0.039f, -0.624f, -0.299f), new Vector3(0.117f, -0.614f, -0.299f), new Vector3(0.039f, -0.624f, -0.299f), 
        new Vector3(0.117f, -0.614f, -0.299f), new Vector3(0.193f, -0.594f, -0.299f), new Vector3(0.266f, -0.566f, -0.299f), 
        new Vector3(0.193f, -0.594f, -0.299f), new Vector3(0.266f, -0.566f, -0.299f), 
        new Vector3(0.335f, -0.528f, -0.299f), new Vector3(0.398f, -0.482f, -0.299f), new Vector3(0.335f, -0.528f, -0.299f), 
        new Vector3(0.398f, -0.482f, -0.299f), new Vector3(0.456f, -0.428f, -0.299f), new Vector3(0.506f, -0.367f, -0.299f), 
        new Vector3(0.456f, -0.428f, -0.299f), new Vector3(0.581f, -0.23f, -0.299f), new Vector3(0.548f, -0.301f, -0.299f), 
        new Vector3(0.581f, -0.23f, -0.299f), new Vector3(0.605f, -0.155f, -0.299f), new Vector3(0.506f, -0.367f, -0.299f), 
        new Vector3(0.548f, -0.301f, -0.299f), new Vector3(0.620f, -0.078f, -0.299f), new Vector3(0.605f, -0.155f, -0.299f), 
        new Vector3(0.620f, -0.078f, -0.299f), new Vector3(0.625f, 0.000f, -0.299f), new Vector3(0.625f, 0.000f, -0.299f), 
        new Vector3(0.620f, 0.078f, -0.299f), new Vector3(0.620f, 0.078f, -0.299f), new Vector3(0.605f, 0.155f, -0.299f), new Vector3(0.581f, 0.23f, -0.299f),
        new Vector3(0.605f, 0.155f, -0.299f), new Vector3(0.581f, 0.23f, -0.299f), new Vector3(0.548f, 0.301f, -0.299f), 
        new Vector3(0.548f, 0.301f, -0.299f), new Vector3(0.506f, 0.367f, -0.299f), 
        new Vector3(0.506f, 0.367f, -0.299f), new Vector3(0.456f, 0.428f, -0.299f), new Vector3(0.398f, 0.482f, -0.299f), 
        new Vector3(0.456f, 0.428f, -0.299f), new Vector3(0.335f, 0.528f, -0.299f), new Vector3(0.398f, 0.482f, -0.299f), 
        new Vector3(0.266f, 0.566f, -0.299f), new Vector3(0.335f, 0.528f, -0.299f), new Vector3(0.266f, 0.566f, -0.299f), 
        new Vector3(0.193f, 0.594f, -0.299f), new Vector3(0.193f, 0.594f, -0.299f), 
        new Vector3(0.117f, 0.614f, -0.299f), new Vector3(0.039f, 0.624f, -0.299f), new Vector3(0.117f, 0.614f, -0.299f), 
        new Vector3(0.039f, 0.624f, -0.299f), new Vector3(-0.039f, 0.624f, -0.299f), 

        new Vector3(0.039f, 0.624f, 0.199f), new Vector3(-0.039f, 0.624f, 0.199f),
        new Vector3(0.117f, 0.614f, 0.199f), new Vector3(0.039f, 0.624f, 0.199f),
        new Vector3(0.117f, 0.614f, 0.199f), new Vector3(0.193f, 0.594f, 0.199f),
        new Vector3(0.266f, 0.566f, 0.199f), new Vector3(0.193f, 0.594f, 0.199f),
        new Vector3(0.266f, 0.566f, 0.199f), new Vector3(0.335f, 0.528f, 0.199f),
        new Vector3(0.398f, 0.482f, 0.199f), new Vector3(0.335f, 0.528f, 0.199f),
        new Vector3(0.398f, 0.482f, 0.199f), new Vector3(0.456f, 0.428f, 0.199f),
        new Vector3(0.506f, 0.367f, 0.199f), new Vector3(0.456f, 0.428f, 0.199f),
        new Vector3(0.506f, 0.367f, 0.199f), new Vector3(0.548f, 0.301f, 0.199f),
        new Vector3(0.548f, 0.301f, 0.199f), new Vector3(0.581f, 0.23f, 0.199f),
        new Vector3(0.605f, 0.155f, 0.199f), new Vector3(0.581f, 0.23f, 0.199f),
        new Vector3(0.605f, 0.155f, 0.199f), new Vector3(0.620f, 0.078f, 0.199f),
        new Vector3(0.625f, 0.000f, 0.199f), new Vector3(0.620f, 0.078f, 0.199f),
        new Vector3(0.620f, -0.078f, 0.199f), new Vector3(0.625f, 0.000f, 0.199f),
        new Vector3(0.605f, -0.155f, 0.199f), new Vector3(0.620f, -0.078f, 0.199f),
        new Vector3(0.605f, -0.155f, 0.199f), new Vector3(0.581f, -0.23f, 0.199f),
        new Vector3(0.581f, -0.23f, 0.199f), new Vector3(0.548f, -0.301f, 0.199f),
        new Vector3(0.548f, -0.301f, 0.199f), new Vector3(0.506f, -0.367f, 0.199f),
        new Vector3(0.456f, -0.428f, 0.199f), new Vector3(0.506f, -0.367f, 0.199f),
        new Vector3(0.456f, -0.428f, 0.199f), new Vector3(0.398f, -0.482f, 0.199f),
        new Vector3(0.335f, -0.528f, 0.199f), new Vector3(0.398f, -0.482f, 0.199f),
        new Vector3(0.266f, -0.566f, 0.199f), new Vector3(0.335f, -0.528f, 0.199f),
        new Vector3(0.193f, -0.594f, 0.199f), new Vector3(0.266f, -0.566f, 0.199f),
        new Vector3(0.193f, -0.594f, 0.199f), new Vector3(0.117f, -0.614f, 0.199f),
        new Vector3(0.117f, -0.614f, 0.199f), new Vector3(0.039f, -0.624f, 0.199f),
        new Vector3(-0.039f, -0.624f, 0.199f), new Vector3(0.039f, -0.624f, 0.199f),
        new Vector3(-0.039f, -0.624f, 0.199f), new Vector3(-0.117f, -0.614f, 0.199f),
        new Vector3(-0.193f, -0.594f, 0.199f), new Vector3(-0.117f, -0.614f, 0.199f),
        new Vector3(-0.193f, -0.594f, 0.199f), new Vector3(-0.266f, -0.566f, 0.199f),
        new Vector3(-0.335f, -0.528f, 0.199f), new Vector3(-0.266f, -0.566f, 0.199f),
        new Vector3(-0.335f, -0.528f, 0.199f), new Vector3(-0.398f, -0.482f, 0.199f),
        new Vector3(-0.456f, -0.428f, 0.199f), new Vector3(-0.398f, -0.482f, 0.199f),
        new Vector3(-0.456f, -0.428f, 0.199f), new Vector3(-0.506f, -0.367f, 0.199f),
        new Vector3(-0.506f, -0.367f, 0.199f), new Vector3(-0.548f, -0.301f, 0.199f),
        new Vector3(-0.581f, -0.23f, 0.199f), new Vector3(-0.548f, -0.301f, 0.199f),
        new Vector3(-0.605f, -0.155f, 0.199f), new Vector3(-0.581f, -0.23f, 0.199f),
        new Vector3(-0.620f, -0.078f, 0.199f), new Vector3(-0.605f, -0.155f, 0.199f),
        new Vector3(-0.620f, -0.078f, 0.199f), new Vector3(-0.625f, 0.000f, 0.199f),
        new Vector3(-0.620f, 0.078f, 0.199f), new Vector3(-0.625f, 0.000f, 0.199f),
        new Vector3(-0.620f, 0.078f, 0.199f), new Vector3(-0.605f, 0.155f, 0.199f),
        new Vector3(-0.581f, 0.23f, 0.199f), new Vector3(-0.605f, 0.155f, 0.199f),
        new Vector3(-0.581f, 0.23f, 0.199f), new Vector3(-0.548f, 0.301f, 0.199f),
        new Vector3(-0.548f, 0.301f, 0.199f), new Vector3(-0.506f, 0.367f, 0.199f),
        new Vector3(-0.456f, 0.428f, 0.199f), new Vector3(-0.506f, 0.367f, 0.199f),
        new Vector3(-0.456f, 0.428f, 0.199f), new Vector3(-0.398f, 0.482f, 0.199f),
        new Vector3(-0.398f, 0.482f, 0.199f), new Vector3(-0.335f, 0.528f, 0.199f),
        new Vector3(-0.335f, 0.528f, 0.199f), new Vector3(-0.266f, 0.566f, 0.199f),
        new Vector3(-0.193f, 0.594f, 0.199f), new Vector3(-0.266f, 0.566f, 0.199f),
        new Vector3(-0.117f, 0.614f, 0.199f), new Vector3(-0.193f, 0.594f, 0.199f),
        new Vector3(-0.117f, 0.614f, 0.199f), new Vector3(-0.039f, 0.624f, 0.199f)

    };

    /// <summary>
    /// Sepia square: one flat outline of half-width 0.625, all at z 0.25, with none of the depth
    /// edges that SquareRipple has.
    /// </summary>
    List<Vector3> SepiaSquareRipple = new List<Vector3>()
    {
        new Vector3(0.625f, -0.625f, 0.25f), new Vector3(0.625f, 0.625f, 0.25f), new Vector3(0.625f, 0.625f, 0.25f), new Vector3(-0.625f, 0.625f, 0.25f), new Vector3(-0.625f, 0.625f, 0.25f), new Vector3(-0.625f, -0.625f, 0.25f), new Vector3(-0.625f, -0.625f, 0.25f),
        new Vector3(0.625f, -0.625f, 0.25f),

        new Vector3(0.625f, 0.625f, 0.25f), 
        new Vector3(0.625f, -0.625f, 0.25f), 
        new Vector3(-0.625f, -0.625f, 0.25f), 
        new Vector3(-0.625f, -0.625f, 0.25f), 
        new Vector3(-0.625f, 0.625f, 0.25f), 
        new Vector3(-0.625f, 0.625f, 0.25f), 
        new Vector3(-0.625f, -0.625f, 0.25f), 
        new Vector3(-0.625f, 0.625f, 0.25f),
        new Vector3(0.625f, 0.625f, 0.25f), 
        new Vector3(0.625f, 0.625f, 0.25f), 
    };

    /// <summary>
    /// Sepia rectangle: one flat outline at z 0, 0.938 by 0.625 in half-size, the same face size as
    /// RectangleRipple.
    /// </summary>
    List<Vector3> SepiaRectangleRipple = new List<Vector3>()
    {
        new Vector3(0.938f, -0.625f, 0f), new Vector3(0.938f, 0.625f, 0f), new Vector3(0.938f, 0.625f, 0f), new Vector3(-0.938f, 0.625f, 0f), new Vector3(-0.938f, 0.625f, 0f), 
        new Vector3(-0.938f, -0.625f, 0f), new Vector3(-0.938f, -0.625f, 0f), new Vector3(0.938f, -0.625f, 0f),
        new Vector3(-0.938f, 0.625f, 0f), new Vector3(0.938f, 0.625f, 0f), new Vector3(0.938f, -0.625f, 0f),
    };

    /// <summary>
    /// Sepia triangle: uses TriangleRipple's corners, mostly at z 0. CreateSepiaRipple applies no
    /// position shift to it, unlike the Triangle case in C_CreateRipple.
    /// </summary>
    List<Vector3> SepiaTriangleRipple = new List<Vector3>()
    {
        new Vector3(0.000f, 0.325f, 0), new Vector3(-0.614f, -0.628f, 0), new Vector3(-0.614f, -0.628f, 0f),
        new Vector3(0.635f, -0.628f, -0.312f), new Vector3(0.635f, -0.628f, -0.312f),
        new Vector3(0.000f, 0.325f, 0), new Vector3(0.000f, 0.325f, 0),
        new Vector3(-0.614f, -0.628f, 0), new Vector3(0.635f, -0.628f, 0),
    };

    /// <summary>
    /// Sepia circle: the same points as CircleRipple's ring at z 0.199, with no second ring.
    /// </summary>
    List<Vector3> SepiaCircleRipple = new List<Vector3>()
    {
        new Vector3(0.039f, 0.624f, 0.199f), new Vector3(-0.039f, 0.624f, 0.199f),
        new Vector3(0.117f, 0.614f, 0.199f), new Vector3(0.039f, 0.624f, 0.199f),
        new Vector3(0.117f, 0.614f, 0.199f), new Vector3(0.193f, 0.594f, 0.199f),
        new Vector3(0.266f, 0.566f, 0.199f), new Vector3(0.193f, 0.594f, 0.199f),
        new Vector3(0.266f, 0.566f, 0.199f), new Vector3(0.335f, 0.528f, 0.199f),
        new Vector3(0.398f, 0.482f, 0.199f), new Vector3(0.335f, 0.528f, 0.199f),
        new Vector3(0.398f, 0.482f, 0.199f), new Vector3(0.456f, 0.428f, 0.199f),
        new Vector3(0.506f, 0.367f, 0.199f), new Vector3(0.456f, 0.428f, 0.199f),
        new Vector3(0.506f, 0.367f, 0.199f), new Vector3(0.548f, 0.301f, 0.199f),
        new Vector3(0.548f, 0.301f, 0.199f), new Vector3(0.581f, 0.23f, 0.199f),
        new Vector3(0.605f, 0.155f, 0.199f), new Vector3(0.581f, 0.23f, 0.199f),
        new Vector3(0.605f, 0.155f, 0.199f), new Vector3(0.620f, 0.078f, 0.199f),
        new Vector3(0.625f, 0.000f, 0.199f), new Vector3(0.620f, 0.078f, 0.199f),
        new Vector3(0.620f, -0.078f, 0.199f), new Vector3(0.625f, 0.000f, 0.199f),
        new Vector3(0.605f, -0.155f, 0.199f), new Vector3(0.620f, -0.078f, 0.199f),
        new Vector3(0.605f, -0.155f, 0.199f), new Vector3(0.581f, -0.23f, 0.199f),
        new Vector3(0.581f, -0.23f, 0.199f), new Vector3(0.548f, -0.301f, 0.199f),
        new Vector3(0.548f, -0.301f, 0.199f), new Vector3(0.506f, -0.367f, 0.199f),
        new Vector3(0.456f, -0.428f, 0.199f), new Vector3(0.506f, -0.367f, 0.199f),
        new Vector3(0.456f, -0.428f, 0.199f), new Vector3(0.398f, -0.482f, 0.199f),
        new Vector3(0.335f, -0.528f, 0.199f), new Vector3(0.398f, -0.482f, 0.199f),
        new Vector3(0.266f, -0.566f, 0.199f), new Vector3(0.335f, -0.528f, 0.199f),
        new Vector3(0.193f, -0.594f, 0.199f), new Vector3(0.266f, -0.566f, 0.199f),
        new Vector3(0.193f, -0.594f, 0.199f), new Vector3(0.117f, -0.614f, 0.199f),
        new Vector3(0.117f, -0.614f, 0.199f), new Vector3(0.039f, -0.624f, 0.199f),
        new Vector3(-0.039f, -0.624f, 0.199f), new Vector3(0.039f, -0.624f, 0.199f),
        new Vector3(-0.039f, -0.624f, 0.199f), new Vector3(-0.117f, -0.614f, 0.199f),
        new Vector3(-0.193f, -0.594f, 0.199f), new Vector3(-0.117f, -0.614f, 0.199f),
        new Vector3(-0.193f, -0.594f, 0.199f), new Vector3(-0.266f, -0.566f, 0.199f),
        new Vector3(-0.335f, -0.528f, 0.199f), new Vector3(-0.266f, -0.566f, 0.199f),
        new Vector3(-0.335f, -0.528f, 0.199f), new Vector3(-0.398f, -0.482f, 0.199f),
        new Vector3(-0.456f, -0.428f, 0.199f), new Vector3(-0.398f, -0.482f, 0.199f),
        new Vector3(-0.456f, -0.428f, 0.199f), new Vector3(-0.506f, -0.367f, 0.199f),
        new Vector3(-0.506f, -0.367f, 0.199f), new Vector3(-0.548f, -0.301f, 0.199f),
        new Vector3(-0.581f, -0.23f, 0.199f), new Vector3(-0.548f, -0.301f, 0.199f),
        new Vector3(-0.605f, -0.155f, 0.199f), new Vector3(-0.581f, -0.23f, 0.199f),
        new Vector3(-0.620f, -0.078f, 0.199f), new Vector3(-0.605f, -0.155f, 0.199f),
        new Vector3(-0.620f, -0.078f, 0.199f), new Vector3(-0.625f, 0.000f, 0.199f),
        new Vector3(-0.620f, 0.078f, 0.199f), new Vector3(-0.625f, 0.000f, 0.199f),
        new Vector3(-0.620f, 0.078f, 0.199f), new Vector3(-0.605f, 0.155f, 0.199f),
        new Vector3(-0.581f, 0.23f, 0.199f), new Vector3(-0.605f, 0.155f, 0.199f),
        new Vector3(-0.581f, 0.23f, 0.199f), new Vector3(-0.548f, 0.301f, 0.199f),
        new Vector3(-0.548f, 0.301f, 0.199f), new Vector3(-0.506f, 0.367f, 0.199f),
        new Vector3(-0.456f, 0.428f, 0.199f), new Vector3(-0.506f, 0.367f, 0.199f),
        new Vector3(-0.456f, 0.428f, 0.199f), new Vector3(-0.398f, 0.482f, 0.199f),
        new Vector3(-0.398f, 0.482f, 0.199f), new Vector3(-0.335f, 0.528f, 0.199f),
        new Vector3(-0.335f, 0.528f, 0.199f), new Vector3(-0.266f, 0.566f, 0.199f),
        new Vector3(-0.193f, 0.594f, 0.199f), new Vector3(-0.266f, 0.566f, 0.199f),
        new Vector3(-0.117f, 0.614f, 0.199f), new Vector3(-0.193f, 0.594f, 0.199f),
        new Vector3(-0.117f, 0.614f, 0.199f), new Vector3(-0.039f, 0.624f, 0.199f)
    };

    /// <summary>
    /// Quavolia-skin outlines. All four sets fit within ±0.625 in x and y, with faces at z ±0.154
    /// (0.308 deep). That is shallower than the default sets.
    /// </summary>
    List<Vector3> SquareQuavolia = new List<Vector3>()
    {
        new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(0.625f, 0.625f, 0.154f), new Vector3(0.625f, 0.625f, 0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f),
        new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(-0.625f, 0.625f, 0.154f),

        new Vector3(0.001f, -0.625f, 0.154f), new Vector3(0.001f, -0.625f, -0.154f), new Vector3(0.001f, -0.625f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.625f, -0.625f, 0.154f),
        new Vector3(0.625f, -0.625f, 0.154f), new Vector3(0.001f, -0.625f, 0.154f),

        new Vector3(-0.625f, 0.000f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.000f, -0.154f),
        new Vector3(0.001f, -0.625f, -0.154f), new Vector3(-0.625f, 0.000f, -0.154f), new Vector3(0.625f, 0.000f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f),

        new Vector3(0.625f, 0.000f, 0.154f), new Vector3(0.625f, 0.625f, 0.154f), new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(-0.625f, 0.000f, 0.154f), new Vector3(0.625f, -0.625f, 0.154f), new Vector3(0.625f, 0.000f, 0.154f), new Vector3(-0.625f, 0.000f, 0.154f), new Vector3(0.001f, -0.625f, 0.154f), new Vector3(-0.625f, 0.000f, -0.154f),
        new Vector3(-0.625f, 0.000f, 0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.000f, 0.154f), 
    };

    /// <summary>
    /// Picked for Shapes.Rectangle under the Quavolia skin. Its x and y both span ±0.625, the same
    /// as SquareQuavolia, so with this skin a rectangle ripple is no wider than a square one.
    /// </summary>
    List<Vector3> RectangleQuavolia = new List<Vector3>()
    {
        new Vector3(0.625f, 0.625f, 0.154f), new Vector3(0.625f, -0.625f, 0.154f), new Vector3(0.625f, -0.625f, 0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f),
        new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, 0.154f),

        new Vector3(-0.625f, -0.001f, 0.154f), new Vector3(-0.625f, -0.001f, -0.154f), new Vector3(-0.625f, -0.001f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, 0.154f),
        new Vector3(-0.625f, -0.625f, 0.154f), new Vector3(-0.625f, -0.001f, 0.154f),

        new Vector3(0.000f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.000f, -0.625f, -0.154f),
        new Vector3(-0.625f, -0.001f, -0.154f), new Vector3(0.000f, 0.625f, -0.154f), new Vector3(0.000f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f),

        new Vector3(0.000f, -0.625f, 0.154f), new Vector3(0.625f, -0.625f, 0.154f), new Vector3(0.625f, 0.625f, 0.154f), new Vector3(0.000f, 0.625f, 0.154f), new Vector3(-0.625f, -0.625f, 0.154f), new Vector3(0.000f, -0.625f, 0.154f), new Vector3(0.000f, 0.625f, 0.154f), new Vector3(-0.625f, -0.001f, 0.154f), new Vector3(0.000f, 0.625f, -0.154f),
        new Vector3(0.000f, 0.625f, 0.154f), new Vector3(0.000f, 0.625f, -0.154f), new Vector3(-0.625f, -0.001f, 0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.000f, -0.625f, 0.154f), 
    };

    /// <summary>
    /// Picked for Shapes.Triangle under the Quavolia skin. Its bounds are centred on the origin, so
    /// the triangle shift in C_CreateRipple places its centre about 0.13 above and 0.561 in +z from
    /// the spawn point, rather than on it.
    /// </summary>
    List<Vector3> TriangleQuavolia = new List<Vector3>()
    {
        new Vector3(0.625f, -0.625f, 0.154f),
        new Vector3(-0.625f, -0.625f, 0.154f), new Vector3(-0.625f, -0.625f, 0.154f),
        new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f),
        new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(0.625f, -0.625f, 0.154f),

        new Vector3(-0.001f, 0.625f, 0.154f), new Vector3(-0.001f, 0.625f, -0.154f), new Vector3(-0.001f, 0.625f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(-0.625f, 0.625f, 0.154f),
        new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(-0.001f, 0.625f, 0.154f),

        new Vector3(0.625f, 0.000f, -0.154f), new Vector3(0.625f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, 0.000f, -0.154f),
        new Vector3(-0.001f, 0.625f, -0.154f), new Vector3(0.625f, 0.000f, -0.154f), new Vector3(-0.625f, 0.000f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f), 

        new Vector3(-0.625f, 0.000f, 0.154f), new Vector3(-0.625f, -0.625f, 0.154f), new Vector3(0.625f, -0.625f, 0.154f), new Vector3(0.625f, 0.000f, 0.154f), new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(-0.625f, 0.000f, 0.154f), new Vector3(0.625f, 0.000f, 0.154f), new Vector3(-0.001f, 0.625f, 0.154f),
        new Vector3(0.625f, 0.000f, -0.154f), new Vector3(0.625f, 0.000f, 0.154f), new Vector3(0.625f, 0.000f, -0.154f), new Vector3(-0.001f, 0.625f, 0.154f), new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, 0.000f, 0.154f), 
    };

    /// <summary>
    /// Picked for Shapes.Circle under the Quavolia skin. Every point has x and y at 0 or about
    /// ±0.625, so this set draws straight segments only and no curved rim.
    /// </summary>
    List<Vector3> CircleQuavolia = new List<Vector3>()
    {
        new Vector3(-0.625f, -0.625f, 0.154f), new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f),
        new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, 0.154f),

        new Vector3(0.625f, 0.001f, 0.154f), new Vector3(0.625f, 0.001f, -0.154f), new Vector3(0.625f, 0.001f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, 0.154f),
        new Vector3(0.625f, 0.625f, 0.154f), new Vector3(0.625f, 0.001f, 0.154f),

        new Vector3(0.000f, -0.625f, -0.154f), new Vector3(-0.625f, -0.625f, -0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(0.000f, 0.625f, -0.154f), new Vector3(0.625f, 0.001f, -0.154f),
        new Vector3(0.000f, -0.625f, -0.154f), new Vector3(0.000f, 0.625f, -0.154f), new Vector3(0.625f, 0.625f, -0.154f),

        new Vector3(0.000f, 0.625f, 0.154f), new Vector3(-0.625f, 0.625f, 0.154f), new Vector3(-0.625f, -0.625f, 0.154f), new Vector3(0.000f, -0.625f, 0.154f), new Vector3(0.625f, 0.625f, 0.154f), new Vector3(0.000f, 0.625f, 0.154f), new Vector3(0.000f, -0.625f, 0.154f), new Vector3(0.625f, 0.001f, 0.154f), new Vector3(0.000f, -0.625f, -0.154f),
        new Vector3(0.000f, -0.625f, 0.154f), new Vector3(0.000f, -0.625f, -0.154f), new Vector3(0.625f, 0.001f, 0.154f), new Vector3(-0.625f, 0.625f, -0.154f), new Vector3(0.000f, 0.625f, 0.154f), 
    };

    /// <summary>
    /// Caches the SkinManager once. Every later spawn reads it, so this component needs a
    /// SkinManager on the same GameObject; without one, the skin check and the colour lookup throw
    /// when a ripple spawns.
    /// </summary>
    void Start()
    {
        skinManager = GetComponent<SkinManager>();
    }

    /// <summary>
    /// Public entry for a normal ripple. It returns at once, and the ripple appears after delay
    /// seconds at position in Tower's local space.
    /// </summary>
    public void CreateRipple(Shapes shape, Vector3 position, float delay)
    {
        // The coroutine belongs to this component, so deactivating or destroying its GameObject
        // before the delay ends cancels the pending ripple.
        StartCoroutine(C_CreateRipple(shape, position, delay));
    }

    /// <summary>
    /// Waits, chooses a point list by shape and skin, spawns the line, then starts two one-second
    /// tweens: one scales it and one fades it out.
    /// </summary>
    IEnumerator C_CreateRipple(Shapes shape, Vector3 position, float delay)
    {
        // The skin and colour are read after this wait, so a skin change during the delay affects
        // the ripple.
        yield return new WaitForSeconds(delay);

        //Spawn

        List<Vector3> points;

        // Each shape picks the Quavolia set when that skin is active, else the default set.
        switch (shape)
        {
            case Shapes.Square:

                if (skinManager.CurrentSkinData.SkinName == Skins.Quavolia)
                {
                    points = SquareQuavolia;
                }
                else
                {
                    points = SquareRipple;
                }
                
                break;
            case Shapes.Rectangle:

                if (skinManager.CurrentSkinData.SkinName == Skins.Quavolia)
                {
                    points = RectangleQuavolia;
                }
                else
                {
                    points = RectangleRipple;
                }
                              
                break;
            case Shapes.Triangle:

                if (skinManager.CurrentSkinData.SkinName == Skins.Quavolia)
                {
                    points = TriangleQuavolia;
                }
                else
                {
                    points = TriangleRipple;
                }

                // Shifts the triangle so its centre sits near the spawn point. Example with
                // TriangleRipple: z spans -0.813 to -0.312, centre about -0.5625, plus 0.561 gives
                // about -0.0015. y spans -0.628 to 0.325, centre about -0.15, plus 0.13 gives
                // about -0.02. The shift is applied to TriangleQuavolia as well.
                position = new Vector3(position.x, position.y + 0.13f, position.z + 0.561f);

                break;
            case Shapes.Circle:

                if (skinManager.CurrentSkinData.SkinName == Skins.Quavolia)
                {
                    points = CircleQuavolia;
                }
                else
                {
                    points = CircleRipple;
                }
                
                break;
            // Any Shapes value without its own case draws the default square, whatever the skin.
            // This branch also makes sure points is assigned on every path, which C# requires
            // before points is passed to SpawnRipple.
            default:
                points = SquareRipple;
                break;
        }

        // The line starts at the chosen, possibly shifted, position at scale 1 in the skin's
        // ripple colour.
        VectorLine ripple = SpawnRipple(position, points);

        // Grows x and y 2.5 times and depth 1.1 times over one second, fast at first and then
        // slowing. For SquareRipple, the half-width 0.625 reaches 0.625 × 2.5 = 1.5625 and the
        // depth 0.5 reaches 0.55.
        LeanTween.scale(ripple.rectTransform, new Vector3(2.5f, 2.5f, 1.1f), 1f).setEase(LeanTweenType.easeOutQuad);
        // Fades over the same second. This tween, not the scale tween, destroys the line's
        // GameObject when it finishes, so the line is removed just as both tweens end.
        LeanTween.alpha(ripple.rectTransform.gameObject, 0f, 1f).setDestroyOnComplete(true);
    }

    /// <summary>
    /// Public entry for a sepia ripple, with the same delay and position rules as CreateRipple. The
    /// skin affects only the colour, through SpawnRipple.
    /// </summary>
    public void CreateSepiaRipple(Shapes shape, Vector3 position, float delay)
    {
        StartCoroutine(C_CreateSepiaRipple(shape, position, delay));
    }

    /// <summary>
    /// Waits, picks a sepia set, then randomly plays one of two animations: a single expanding
    /// outline or three copies spread in depth.
    /// </summary>
    IEnumerator C_CreateSepiaRipple(Shapes shape, Vector3 position, float delay)
    {
        yield return new WaitForSeconds(delay);

        //Spawn

        List<Vector3> points;

        // The sepia choice ignores the skin, and no case here changes position.
        switch (shape)
        {
            case Shapes.Square:
                points = SepiaSquareRipple;
                break;
            case Shapes.Rectangle:
                points = SepiaRectangleRipple;
                break;
            case Shapes.Triangle:
                points = SepiaTriangleRipple;
                break;
            case Shapes.Circle:
                points = SepiaCircleRipple;
                break;
            default:
                points = SepiaSquareRipple;
                break;
        }

        // Random.Range(-1f, 1f) is uniform over a width of 2, so values below -0.75 come up about
        // 0.25 / 2 = 12.5% of the time and give type 0. The other 87.5% give type 1.
        int type;

        if (Random.Range(-1f, 1f) < -0.75f)
        {
            type = 0;
        }
        else
        {
            type = 1;
        }

        // Single outline: pushed to z -0.6 in Tower space whatever position.z was, grown to four
        // times its x and y size over 3 seconds, and faded in the last second.
        if (type == 0)
        {
            VectorLine ripple = SpawnRipple(position, points);
            // Overrides the z that SpawnRipple just set from position; x and y are kept.
            ripple.rectTransform.localPosition = new Vector3(position.x, position.y, -0.6f);

            // For SepiaSquareRipple, the half-width 0.625 grows to 0.625 × 4 = 2.5 by the end of
            // the 3 seconds.
            LeanTween.scale(ripple.rectTransform, new Vector3(4f, 4f, 1.1f), 3f).setEase(LeanTweenType.easeOutQuad);
            // The 2-second delay plus the 1-second fade ends at 3 seconds, when the scale tween
            // also ends, and the GameObject is then destroyed.
            LeanTween.alpha(ripple.rectTransform.gameObject, 0f, 1f).setDelay(2f).setDestroyOnComplete(true);
        }
        else if (type == 1)
        {
            // The three copies of the fan end up spreadDepth apart from first to last.
            float spreadDepth = Random.Range(1f, 4f);

            // Values below 0 pick order 0, so each order comes up about half the time.
            int order;

            if (Random.Range(-1f, 1f) < 0)
            {
                order = 0;
            }
            else
            {
                order = 1;
            }

            // All three copies spawn at position in the same frame, and each then runs its own
            // tweens.
            for (int i = 0; i < 3; i++)
            {
                VectorLine ripple = SpawnRipple(position, points);
                // Targets z = spreadDepth, spreadDepth/2 and 0 for i = 0, 1, 2. For example,
                // spreadDepth = 3 gives 3, 1.5 and 0. These z targets ignore position.z, while x and y stay at position.
                LeanTween.move(ripple.rectTransform, new Vector3(position.x, position.y, spreadDepth - spreadDepth / 2 * i), 0.5f);

                // Order 0: after holding until 2 seconds, each copy moves back to its spawn
                // position over 0.5 seconds and is destroyed on arrival, so the spread collapses.
                // The first move ended at 0.5 seconds, so the two moves never overlap.
                if (order == 0)
                {
                    LeanTween.move(ripple.rectTransform, position, 0.5f).setDelay(2f).setDestroyOnComplete(true);
                }
                else if (order == 1)
                {
                    // Order 1: the copies stay spread and fade over 0.5 seconds after the hold,
                    // then are destroyed. In either order, each copy is gone 2.5 seconds after it
                    // spawns.
                    LeanTween.alpha(ripple.rectTransform.gameObject, 0f, 0.5f).setDelay(2f).setDestroyOnComplete(true);
                }
            }
        }
    }

    /// <summary>
    /// Builds and places one line and returns it, so callers can attach their own tweens. It adds
    /// no tween and destroys nothing, so a line whose caller adds no destroying tween stays in the
    /// scene.
    /// </summary>
    public VectorLine SpawnRipple(Vector3 position, List<Vector3> points)
    {
        // Width 3 and no texture at construction; the texture is set just below. No line type is
        // passed, so Vectrosity's default of discrete lines applies, and each pair of points
        // becomes one segment.
        VectorLine ripple = new VectorLine("Ripple", points, null, 3f);
        // NameToLayer returns -1 when no layer has the given name; "Default" is Unity's built-in
        // layer 0.
        ripple.layer = LayerMask.NameToLayer("Default");
        // Only the material's texture is taken; its shader and colour are not used.
        ripple.texture = RippleMaterial.mainTexture;
        // Read at spawn time. The sepia path uses the same colour source, so sepia ripples also
        // follow the current skin's colour.
        ripple.color = skinManager.CurrentSkinData.RippleColor;
        // Draw3DAuto has Vectrosity redraw the line every frame, so the tweens on its
        // rectTransform show up without further draw calls.
        ripple.Draw3DAuto();

        // Parenting comes before setting localPosition so the position is taken in Tower's space.
        // In the other order, the same values would be relative to the previous parent and then
        // carried over as a world position.
        ripple.rectTransform.SetParent(Tower.transform);
        ripple.rectTransform.localPosition = position;
        // Resets rotation so the outline's axes line up with Tower's; SetParent keeps the world
        // rotation, which could otherwise leave the line tilted.
        ripple.rectTransform.localRotation = Quaternion.identity;

        return ripple;
    }
}
