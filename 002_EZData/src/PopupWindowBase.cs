/*
 * Base behaviour for popup windows, tying each window's lifecycle to the shared manager held in
 * State. init registers the window with the manager, lets the transition animation capture its
 * original scale and applies any parameters. show activates the object, tells the manager to
 * refresh its background blocker and animates in. dismiss either animates out, with that coroutine
 * destroying the object, or destroys it directly. OnDestroy unregisters the window and then runs
 * on_dismiss_end, so destruction by any route reaches that hook. Subclasses override the empty
 * start/end hooks, handle_parameter and button_up_popup_window.
 */
using System;
using UnityEngine;

public class PopupWindowBase : MonoBehaviour {
    // EDITOR VARIABLES
    [SerializeField] TextMesh m_display_text_textmesh;
    [SerializeField] TransitionAnimation m_transition_animation;

    [SerializeField] protected bool m_animate_in = true;
    [SerializeField] protected bool m_animate_out = true;

    protected virtual void validity_checks() {
    }

    // PUBLIC FUNCTIONS
    public void init(PopupWindowParam[] p) {
        validity_checks();

        if (State.s_popup_window_manager) {
            State.s_popup_window_manager.on_popup_window_created_event(this);
        }

        if (m_transition_animation) {
            m_transition_animation.init();
        }

        if (p != null) {
            handle_all_parameters(p);
        }
    }

    /// <summary>
    /// Unregistering first means the manager's list no longer holds this window by the time
    /// on_dismiss_end runs.
    /// </summary>
    public void OnDestroy() {
        if (State.s_popup_window_manager) {
            State.s_popup_window_manager.on_popup_window_destroyed_event(this);
        }

        on_dismiss_end();
    }

    // Every popup window must override this virtual function.
    // This is my version of the traditional onButtonUp() function.
    // Return true to block any actions that the user should not be able to do while a popup window is open.
    public virtual bool button_up_popup_window(GameObject touched_object) {
        Debug.LogError("this is a virtual function", this);
        return false;
    }
    
    public bool is_popup_animating() {
        if (m_transition_animation) {
            return m_transition_animation.is_popup_animating();
        }

        return false;
    }

    public void show() {
        on_show_start();

        // Activation has to precede the manager notification, because the blocker is shown only
        // when some registered window is active.
        gameObject.SetActive(true);

        if (State.s_popup_window_manager) {
            State.s_popup_window_manager.on_popup_window_shown_event();
        }

        // Without animate-in the window is snapped to its original scale at the local origin;
        // either way on_show_end runs as soon as any animation has started, not when it finishes.
        if (m_animate_in) {
            if (m_transition_animation) {
                m_transition_animation.animate_in();
            }
        }
        else if (m_transition_animation) {
            m_transition_animation.restore_original_size();
        }

        on_show_end();
    }

    protected virtual void on_show_start() {

    }

    protected virtual void on_show_end() {
        
    }

    public void dismiss() {
        on_dismiss_start();

        // Animating out needs an active object to run the coroutine and a TransitionAnimation,
        // whose out-coroutine destroys the object when done; otherwise the object is destroyed at
        // once.
        if (m_animate_out && gameObject.activeSelf && m_transition_animation) {
            m_transition_animation.animate_out();
        }
        else {
            Destroy(this.gameObject);
        }
    }

    protected virtual void on_dismiss_start() {

    }

    protected virtual void on_dismiss_end() {

    }

    /// <summary>
    /// Hiding deactivates the window but leaves it registered, so the manager can show it again
    /// through show_last_popup.
    /// </summary>
    public void hide() {
        on_hide_start();

        gameObject.SetActive(false);

        if (State.s_popup_window_manager) {
            State.s_popup_window_manager.on_popup_window_hidden_event();
        }

        on_hide_end();
    }

    protected virtual void on_hide_start() {

    }

    protected virtual void on_hide_end() {

    }

    // PRIVATE FUNCTIONS
    protected void handle_all_parameters(PopupWindowParam[] p) {
        // Null entries are skipped by Unity's object-to-bool conversion, which is also false for a
        // destroyed ScriptableObject.
        if (p == null || p.Length <= 0) {
            return;
        }

        for (int i = 0; i < p.Length; i++) {
            if (p[i] == false) {
                continue;
            }

            handle_parameter(p[i]);
        }
    }

    protected virtual void handle_parameter(PopupWindowParam param) {
        // Each type expects a specific payload, and a mismatch is logged only in debug builds.
        // Types not listed here, such as PuzzleBoard, are ignored in the base and left to subclass
        // overrides. Default is the type a PopupWindowParam keeps if its init was never called.
        switch (param.get_type()) {
            case PopupWindowParam.Type.DisplayTexture:
                if (param.get_object() is Texture2D) {
                    load_display_texture(param.get_object() as Texture2D);
                }
                else if (Debug.isDebugBuild) {
                    Debug.LogError("DisplayTexture param is not a texture 2D", this);
                }
                break;

            case PopupWindowParam.Type.DisplayObject:
                if (param.get_object() is GameObject) {
                    load_display_gameobject(param.get_object() as GameObject);
                }
                else if (Debug.isDebugBuild) {
                    Debug.LogError("DisplayObject param is not a game object", this);
                }
                break;

            case PopupWindowParam.Type.TextMain:
                if (param.get_object() is string) {
                    set_display_text(param.get_object() as string);
                }
                else if (Debug.isDebugBuild) {
                    Debug.LogError("TextMain param is not a string", this);
                }
                break;

            case PopupWindowParam.Type.TransitionStart:
                if (param.get_object() is Transform) {
                    // Takes the transform's local position, not its world position, as the
                    // animation start.
                    set_start_position((param.get_object() as Transform).localPosition);
                }
                else if (Debug.isDebugBuild) {
                    Debug.LogError("TransitionStart param is not a transform", this);
                }
                break;

            case PopupWindowParam.Type.TransitionEnd:
                if (param.get_object() is Transform) {
                    set_end_position((param.get_object() as Transform).localPosition);
                }
                else if (Debug.isDebugBuild) {
                    Debug.LogError("TransitionEnd param is not a transform", this);
                }
                break;

            case PopupWindowParam.Type.Default:
                if (Debug.isDebugBuild) {
                    Debug.LogError(gameObject.name + ": object not initialized", this);
                }
                break;
        }
    }

    protected void set_display_text(string text) {
        // Empty or null text is rejected, leaving the TextMesh unchanged.
        if (string.IsNullOrEmpty(text)) {
            Debug.LogError(gameObject.name + ": text is IsNullOrEmpty", this);
            return;
        }

        if (m_display_text_textmesh == false) {
            Debug.LogError(gameObject.name + ": m_display_text_textmesh is null", this);
            return;
        }

        m_display_text_textmesh.text = text;
    }

    void set_start_position(Vector3 pos) {
        if (m_transition_animation == false) {
            Debug.LogError(gameObject.name + ": m_transition_animation is null", this);
            return;
        }

        m_transition_animation.set_start_position(pos);
    }

    void set_end_position(Vector3 pos) {
        if (m_transition_animation == false) {
            Debug.LogError(gameObject.name + ": m_transition_animation is null", this);
            return;
        }

        m_transition_animation.set_end_position(pos);
    }

    void load_display_texture(Texture2D texture) {
		if (texture == false) {
			Debug.LogError("texture is null", this);
			return;
		}

        // GetComponentInChildren also checks this object itself; the first DisplayTextureArea
        // found receives the texture.
        DisplayTextureArea display_texture = GetComponentInChildren<DisplayTextureArea>();
		if (display_texture == false) {
			Debug.LogError(gameObject.name + ": couldn't set texture " + texture.name, this);
			return;
		}

        display_texture.create_display_texture(texture);
	}

	void load_display_gameobject(GameObject game_object) {
		if (game_object == false) {
			Debug.LogError("game_object is null", this);
			return;
		}

        // The first RotatingObject found builds its own copy of the given object, using the passed
        // object as a prefab.
        RotatingObject rotating_object = GetComponentInChildren<RotatingObject>();
		if (rotating_object == false) {
			Debug.LogError(gameObject.name + ": couldn't create object " + game_object.name, this);
			return;
		}

        rotating_object.create_display_object(game_object);
	}
}
