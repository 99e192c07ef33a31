/*
 * Sets, offsets and scales a Transform's rotation, position and scale, either whole or one axis at
 * a time, always in local space through localEulerAngles, localPosition and localScale. Each
 * single-axis helper goes through a private index method. That method copies the vector, changes
 * one element and writes it back through the whole-vector setter.
 */
using UnityEngine;

public static class TransformUtil
{
#region Rotation
    public static void set_rot(Transform transform, Vector3 rotation)
    {
        transform.localEulerAngles = rotation;
    }

    public static void set_rot(Transform transform, float x, float y, float z)
    {
        set_rot(transform, new Vector3(x, y, z));
    }

    /// <summary>
    /// Vector3 is a struct, so the axis is changed on a copy and the whole vector assigned back;
    /// index 0, 1 and 2 are x, y and z. Reading localEulerAngles gives Unity's derived angles, so
    /// the other two axes can come back as equal but different numbers, e.g. -90 as 270.
    /// </summary>
    private static void set_rot_index(Transform transform, float val, int index)
    {
        Vector3 rot = transform.localEulerAngles;
        rot[index] = val;
        set_rot(transform, rot);
    }

    public static void set_x_rot(Transform transform, float val)
    {
        set_rot_index(transform, val, 0);
    }

    public static void set_y_rot(Transform transform, float val)
    {
        set_rot_index(transform, val, 1);
    }

    public static void set_z_rot(Transform transform, float val)
    {
        set_rot_index(transform, val, 2);
    }
#endregion

#region Position
    public static void set_pos(Transform transform, Vector3 position)
    {
        transform.localPosition = position;
    }

    public static void set_pos(Transform transform, float x, float y, float z)
    {
        set_pos(transform, new Vector3(x, y, z));
    }

    /// <summary>
    /// Same copy, change and assign pattern as set_rot_index, on localPosition.
    /// </summary>
    private static void set_pos_index(Transform transform, float val, int index)
    {
        Vector3 pos = transform.localPosition;
        pos[index] = val;
        set_pos(transform, pos);
    }

    public static void set_x_pos(Transform transform, float val)
    {
        set_pos_index(transform, val, 0);
    }

    public static void set_y_pos(Transform transform, float val)
    {
        set_pos_index(transform, val, 1);
    }

    public static void set_z_pos(Transform transform, float val)
    {
        set_pos_index(transform, val, 2);
    }
#endregion

#region Translate
    /// <summary>
    /// Adds to the current local position, whereas set_pos replaces it.
    /// </summary>
    public static void translate(Transform transform, Vector3 translation)
    {
        transform.localPosition += translation;
    }

    public static void translate(Transform transform, float x, float y, float z)
    {
        translate(transform, new Vector3(x, y, z));
    }

    /// <summary>
    /// Adds val to one axis of the local position; e.g. translate_y with 2 moves (1, 1, 0) to (1,
    /// 3, 0).
    /// </summary>
    private static void translate_index(Transform transform, float val, int index)
    {
        Vector3 pos = transform.localPosition;
        pos[index] += val;
        set_pos(transform, pos);
    }

    public static void translate_x(Transform transform, float val)
    {
        translate_index(transform, val, 0);
    }

    public static void translate_y(Transform transform, float val)
    {
        translate_index(transform, val, 1);
    }

    public static void translate_z(Transform transform, float val)
    {
        translate_index(transform, val, 2);
    }
#endregion

#region Scale
    public static void set_scale(Transform transform, Vector3 scale)
    {
        transform.localScale = scale;
    }

    public static void set_scale(Transform transform, float x, float y, float z)
    {
        set_scale(transform, new Vector3(x, y, z));
    }

    private static void set_scale_index(Transform transform, float val, int index)
    {
        Vector3 scale = transform.localScale;
        scale[index] = val;
        set_scale(transform, scale);
    }

    public static void set_x_scale(Transform transform, float val)
    {
        set_scale_index(transform, val, 0);
    }

    public static void set_y_scale(Transform transform, float val)
    {
        set_scale_index(transform, val, 1);
    }

    public static void set_z_scale(Transform transform, float val)
    {
        set_scale_index(transform, val, 2);
    }

    /// <summary>
    /// Multiplies component by component, not a vector product; e.g. a local scale of (2, 1, 1)
    /// times (0.5, 3, 1) gives (1, 3, 1). Set overwrites all three parts of the copy.
    /// </summary>
    public static void multiply_scale(Transform transform, Vector3 scale)
    {
        Vector3 new_scale = transform.localScale;
        new_scale.Set(transform.localScale.x * scale.x, transform.localScale.y * scale.y, transform.localScale.z * scale.z);
        set_scale(transform, new_scale);
    }
#endregion
}
