/*
 * Pairs a type tag with an untyped payload for popup handlers to check and cast; until init runs,
 * the type is Default and the payload null.
 */
using System;
using UnityEngine;

public class PopupWindowParam : ScriptableObject {
    public enum Type {
        Default,

        TransitionStart,
        TransitionEnd,

        DisplayTexture,
        DisplayObject,

        TextMain,

        Collection,
        PuzzleBoard,
        PuzzlePiece,

        ExternalUrl,
        InternalUrl
    }

    // Private data
    Type m_type;
    object m_object;

    // Public Functions
    public void init(Type param_type, object o) {
        m_type = param_type;
        m_object = o;
    }

    public Type get_type() { return m_type; }
    public object get_object() { return m_object; }
}
