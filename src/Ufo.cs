using UnityEngine;
using System.Collections.Generic;

#if SFREE
public class Ufo : ActorContainer
{
    private Alien _alien;

    private FSprite _body;
    private FSprite _dome;

    private FSprite _lights1;
    private FSprite _lights2;

    private List<FSprite> _trail;

    private float _distance;
    private float _speed;
    public Fry fry;

    private float _verticleProgress;
    private float _amplitude;

    private float _lightsProgress;

    private ParticleSystems _particleSystem;
    
    public float baseY;

    public bool touched;
    
    public float trailProgress;

    private Vector2 _trailStartPos;
    private Vector2 _trailEndPos;

    public Ufo():base(ActorTypes.Ufo)
    {
        _alien = new Alien();
        _alien.y = 6;
        AddChild(_alien);

        _body = new FSprite("Ufo");
        AddChild(_body);
        
        _dome = new FSprite("Ufo_Dome");
        _dome.alpha = 0.5f;
        AddChild(_dome);

        _lights1 = new FSprite("Ufo_Lights_0");
        AddChild(_lights1);

        _lights2 = new FSprite("Ufo_Lights_1");
        _lights1.isVisible = false;
        AddChild(_lights2);

        _trail = new List<FSprite>();
        for (int i = 0 ; i < 5 ; i++)
        {
            var trailItem = new FSprite("Ufo_Trail");
            _trail.Add(trailItem);
            AddChild(trailItem);
        }

        _trailStartPos = new Vector2(-_body.width*0.5f,-10);
        _trailEndPos = new Vector2(-_body.width*0.8f,-10);

        UpdateTrail(0);

        _particleSystem = new ParticleSystems(8,8);

        visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;

        Reset();

        obsolete = true;

        _useCollisionCircle1 = true;
        _collisionCircle1.x = 0;
        _collisionCircle1.y = 0;
        _collisionRadius1 = width*0.4f;

        scale = 1.2f;
    }
   
    public override void Reset()
    {
        _distance = 700;
        _speed = 100;
        _amplitude = 80;

        _body.scale = 1;
        _dome.scale = 1;

        touched = false;

        base.Reset();
    }

    private void UpdateTrail(float time)
    {
        trailProgress += time * 0.75f;
        trailProgress = RXMath.Wrap(trailProgress,1);

        for (int i = 0 ; i < _trail.Count; i++)
        {
            var index = trailProgress + (1f/_trail.Count)*i;
            index = RXMath.Wrap(index,1);

            _trail[i].x = NMMath.Lerp(_trailStartPos.x,_trailEndPos.x,index);            
            _trail[i].y = NMMath.Lerp(_trailStartPos.y,_trailEndPos.y,index);
            _trail[i].scale = NMMath.Lerp_ease(0.3f,1.3f,index,EaseMethods.easeMethodInSine);
            _trail[i].alpha = Mathf.Clamp01(NMMath.C_curve(index)*2)*0.5f;
        }
    }

    public override void Update(float time, float offsetX, float offsetY)
    {
        _alien.Update(time);

        UpdateTrail(time);

        _verticleProgress += time * 1;

        if (fry != null)
        {
            var speed = _speed + _speed * fry.extraSpeedRatio * fry.extraSpeedFrac;
            _distance -= speed * time;

            _fieldX = fry.fieldX + _distance;
            _fieldY = baseY + Mathf.Cos(_verticleProgress) * _amplitude;
        }


        rotation = Mathf.Sin(_verticleProgress * 2) * 5;

        _particleSystem.Update(time,0,0);

        _lightsProgress += time * 20;

        if (Mathf.Sin(_lightsProgress) > 0)
        {
            _lights1.isVisible = true;
            _lights2.isVisible = false;
        }
        else
        {
            _lights1.isVisible = false;
            _lights2.isVisible = true;
        }

        base.Update(time, offsetX, offsetY);
    }

    override public float width{get{ return _body.element.sourceRect.width; }}
    override public float height{get{ return _body.element.sourceRect.height; }}
    public float amplitude { get { return _amplitude; }}

    public float speed { set { _speed = value; } }

    public Alien alien { get { return _alien; } }
}
#endif
