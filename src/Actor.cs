/*
 * Sprite actor that keeps a position in field coordinates and turns it into a screen position on
 * each Update by subtracting a scroll offset. It marks itself obsolete once it has scrolled fully
 * past the left edge of the screen. CheckVisibility takes a view rectangle and, depending on the
 * visibility behaviour, either attaches the sprite to its assigned layer while it overlaps the
 * view and detaches it afterwards, or only toggles isVisible. Reset puts the actor back into a
 * detached, non-obsolete state so it can be reused. The collision rect and two circles are only
 * stored and exposed through properties here.
 */
using UnityEngine;

public class Actor : FSprite, IActor
{
    /// <summary>
    /// Position in field coordinates; Update derives the sprite's screen x and y from it.
    /// </summary>
    protected float _fieldX;
    protected float _fieldY;
    protected ActorTypes _type;
    protected bool _obsolete;
    /// <summary>
    /// True while the layer behaviour has added this actor to _layer; CheckVisibility keeps it in
    /// step and Reset clears it.
    /// </summary>
    protected bool _inLayer;
    /// <summary>
    /// Set the first time the actor enters the view and stays true until Reset.
    /// </summary>
    protected bool _hasBeenVisible;
    /// <summary>
    /// Container the actor joins while in view; while it is null, the AddRemoveFromLayer check does
    /// nothing.
    /// </summary>
    protected FContainer _layer;
    protected ActorVisibilityBehaviour _visibilityBehaviour;

    // Collisions
    protected bool _useCollisionRect;
    protected Rect _collisionRect;
    protected bool _useCollisionCircle1;
    protected Vector2 _collisionCircle1;
    protected float _collisionRadius1;
    protected bool _useCollisionCircle2;
    protected Vector2 _collisionCircle2;
    protected float _collisionRadius2;

    public Actor(string elementName, ActorTypes type) : base(elementName)
    {
        _type = type;
        // With this default the actor is on no layer until a visibility check finds it inside the
        // view rectangle.
        _visibilityBehaviour = ActorVisibilityBehaviour.AddRemoveFromLayer;
    }

    /// <summary>
    /// Removes the actor from its container only if the layer behaviour added it, then forgets the
    /// layer, so layer must be assigned again after each Reset before CheckVisibility can show the
    /// actor.
    /// </summary>
    public virtual void Reset()
    {
        _obsolete = false;
        if (_inLayer && _visibilityBehaviour == ActorVisibilityBehaviour.AddRemoveFromLayer)
        {
            RemoveFromContainer();
        }
        _layer = null;
        _inLayer = false;
        _hasBeenVisible = false;
    }

    public virtual void Refresh()
    {
    }

    public virtual void Update(float time, float offsetX, float offsetY)
    {
        // Screen position is field position minus camera offset; e.g. fieldX 500 with offsetX 300
        // gives x = 200.
        x = _fieldX - offsetX;
        y = _fieldY - offsetY;

        // Check if this actor is out of sight
        if (x + width * 0.5f < -Futile.screen.halfWidth)
        {
            // Only the left side is tested: with halfWidth 480 and width 40, any x below -500
            // marks the actor. This method never clears the flag; only Reset or the setter does.
            _obsolete = true;
        }
    }

    /// <summary>
    /// Overlap test of the sprite's box, centered on x,y, against the given edges; because the
    /// comparisons are strict, a box that only touches an edge counts as outside.
    /// </summary>
    public virtual bool IsInRect(float left, float right, float top, float bottom)
    {
        return (x + width * 0.5f > left
            && x - width * 0.5f < right
            && y + height * 0.5f > bottom
            && y - height * 0.5f < top);
    }

    public virtual void CheckVisibility(float left, float right, float top, float bottom)
    {
        switch (_visibilityBehaviour)
        {
            case ActorVisibilityBehaviour.AddRemoveFromLayer:
                if (_layer != null)
                {
                    bool inRect = IsInRect(left, right, top, bottom);
                    // Adding happens only on the change from outside to inside, so the actor is
                    // not re-added every frame; Refresh runs after AddChild so subclasses can
                    // update once they are on the layer.
                    if (inRect && !_inLayer)
                    {
                        _inLayer = true;
                        _hasBeenVisible = true;
                        _layer.AddChild(this);
                        Refresh();
                    }
                    if (!inRect && _inLayer)
                    {
                        _inLayer = false;
                        RemoveFromContainer();
                    }
                }
                break;
            // Under this behaviour the sprite stays in its container and is only hidden; obsolete
            // actors stay hidden even inside the rectangle.
            case ActorVisibilityBehaviour.SetInVisible:
                bool isVisible = IsInRect(left, right, top, bottom) && !_obsolete;
                this.isVisible = isVisible;
                // Once set, the flag stays set when the actor is later hidden.
                _hasBeenVisible = _hasBeenVisible || isVisible;
                break;
        }
    }

    public virtual float fieldX
    {
        get
        {
            return _fieldX;
        }
        set
        {
            _fieldX = value;
        }
    }

    public virtual float fieldY
    {
        get
        {
            return _fieldY;
        }
        set
        {
            _fieldY = value;
        }
    }

    public virtual ActorTypes type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public virtual bool obsolete
    {
        get
        {
            return _obsolete;
        }
        set
        {
            _obsolete = value;
        }
    }

    public virtual FContainer layer
    {
        get
        {
            return _layer;
        }
        set
        {
            _layer = value;
        }
    }

    public virtual bool inLayer
    {
        get
        {
            return _inLayer;
        }
        set
        {
            _inLayer = value;
        }
    }

    public virtual bool hasBeenVisible
    {
        get
        {
            return _hasBeenVisible;
        }
        set
        {
            _hasBeenVisible = value;
        }
    }

    public virtual bool useCollisionRect
    {
        get
        {
            return _useCollisionRect;
        }
        set
        {
            _useCollisionRect = value;
        }
    }

    public virtual Rect collisionRect
    {
        get
        {
            return _collisionRect;
        }
        set
        {
            _collisionRect = value;
        }
    }

    public virtual bool useCollisionCircle1
    {
        get
        {
            return _useCollisionCircle1;
        }
        set
        {
            _useCollisionCircle1 = value;
        }
    }

    public virtual Vector2 collisionCircle1
    {
        get
        {
            return _collisionCircle1;
        }
        set
        {
            _collisionCircle1 = value;
        }
    }

    public virtual float collisionRadius1
    {
        get
        {
            return _collisionRadius1;
        }
        set
        {
            _collisionRadius1 = value;
        }
    }

    public virtual bool useCollisionCircle2
    {
        get
        {
            return _useCollisionCircle2;
        }
        set
        {
            _useCollisionCircle2 = value;
        }
    }

    public virtual Vector2 collisionCircle2
    {
        get
        {
            return _collisionCircle2;
        }
        set
        {
            _collisionCircle2 = value;
        }
    }

    public virtual float collisionRadius2
    {
        get
        {
            return _collisionRadius2;
        }
        set
        {
            _collisionRadius2 = value;
        }
    }

    public virtual ActorVisibilityBehaviour visibilityBehaviour
    {
        get
        {
            return _visibilityBehaviour;
        }
        set
        {
            _visibilityBehaviour = value;
        }
    }
}
