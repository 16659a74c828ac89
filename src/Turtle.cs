using UnityEngine;

#if SFREE
public class Turtle : ActorContainer
{
    private FSprite _leg0;
    private FSprite _leg1;
    private FSprite _body;
    private FSprite _leg2;
    private FSprite _leg3;
    private FSprite _head;
    
    private FSprite _blink;
    private float _blinkTime;
    private float _nextBlinkIn;

    private float _distance;
    private float _speed;
    public Fry fry;

    private float _dirY;
    private float _verticleProgress;
    private float _amplitude;

    private TurtleStates _state;
    private float _stateProgress;

    private ParticleSystems _particleSystem;

    public float waveY;

    public Turtle():base(ActorTypes.Turtle)
    {
        _leg0 = new FSprite("Turtle_Leg_0");
        _leg0.anchorY = 1;
        _leg0.x = -18;
        _leg0.y = -12;
        AddChild(_leg0);

        _leg1 = new FSprite("Turtle_Leg_1");
        _leg1.anchorY = 1;
        _leg1.x = 0;
        _leg1.y = -12;
        AddChild(_leg1);

        _body = new FSprite("Turtle");
        AddChild(_body);

        _leg2 = new FSprite("Turtle_Leg_2");
        _leg2.anchorY = 0.9f;
        _leg2.x = -22;
        _leg2.y = -9;
        AddChild(_leg2);

        _leg3 = new FSprite("Turtle_Leg_3");
        _leg3.anchorX = 0.55f;
        _leg3.anchorY = 0.9f;
        _leg3.x = -5;
        _leg3.y = -10;
        AddChild(_leg3);

        _head = new FSprite("Turtle_Head");
        AddChild(_head);

        _blink = new FSprite("Turtle_Blink");
        AddChild(_blink);
        _blink.isVisible = false;

        _useCollisionCircle1 = true;
        _collisionCircle1.x = -10f;
        _collisionCircle1.y = -2f;
        _collisionRadius1 = width*0.27f;

        _useCollisionCircle2 = true;
        _collisionCircle2.x = 15;
        _collisionCircle2.y = 0;
        _collisionRadius2 = width*0.3f;

        _particleSystem = new ParticleSystems(8,8);

        visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;

        Reset();
    }

    public override void Reset()
    {
        _distance = 600;
        _speed = 200;
        _amplitude = 10;
        _dirY = 0;

        _state = TurtleStates.Normal;
        _stateProgress = 0;
        
        _head.scale = 1;
        _leg0.scale = 1;
        _leg1.scale = 1;
        _leg2.scale = 1;
        _leg3.scale = 1;

        _blink.scale = 1;

        base.Reset();
    }

    public void Touch()
    {
        _blinkTime += 0.4f;

        _state = TurtleStates.Shaking;
        _stateProgress = 0f;
    }

    public void Hit(float x, float y)
    {
        var hitX = (x-_fieldX)*0.5f;
        var hitY = (y-_fieldY)*0.5f;

        var emitter = _particleSystem.AddParticleEmitter("Hit", this);
        Effects.InitEmitter_Fish_Hit(emitter,new Vector2(hitX,hitY), 0f);
    }

    public override void Update(float time, float offsetX, float offsetY)
    {
        _verticleProgress += time * 4;

        var speed = _speed + _speed * fry.extraSpeedRatio * fry.extraSpeedFrac;

        _distance -= speed * time;
        _fieldX = fry.fieldX + _distance;
        
        if (_state != TurtleStates.Dropping)
        {
            _fieldY = waveY + Mathf.Cos(_verticleProgress) * _amplitude;
        }

        rotation = Mathf.Sin(_verticleProgress) * 10;

        _leg0.rotation = Mathf.Sin(_verticleProgress * 3) * 15;
        _leg1.rotation = Mathf.Sin(Mathf.PI+_verticleProgress * 3) * 15;

        _leg2.rotation = Mathf.Cos(_verticleProgress * 3) * 15;
        _leg3.rotation = Mathf.Cos(Mathf.PI+_verticleProgress * 3) * 15;

        if (_state == TurtleStates.Shaking)
        {
            _stateProgress += 4 *time;

            _fieldX += NMRandom.Range(-2f, 2f);
            _fieldY += NMRandom.Range(-2f, 2f);

            _head.scale = NMMath.Lerp_clamp_ease(1, 0, _stateProgress, EaseMethods.easeMethodInExpo);
            _leg0.scale = _head.scale;
            _leg1.scale = _head.scale;
            _leg2.scale = _head.scale;
            _leg3.scale = _head.scale;
            _blink.scale = _head.scale;

            if (_stateProgress > 1f)
            {
                _state = TurtleStates.Dropping;
                _stateProgress = 0;
            }
        }

        if (_state == TurtleStates.Dropping)
        {
            _stateProgress += time;

            _dirY += 5 * time;
            _fieldY -= _dirY;

            rotation += _stateProgress * 120f;
        }

        _nextBlinkIn -= FishMain.time;
        if (_nextBlinkIn < 0)
        {
            _blinkTime += 0.1f;
            _nextBlinkIn = NMRandom.Range(1f, 4f);
        }

        if (_blinkTime > 0)
        {
            _blinkTime -= FishMain.time;
        }

        _blink.isVisible = _blinkTime > 0;

        _particleSystem.Update(time,0f,0f);

        base.Update(time, offsetX, offsetY);
    }

    public TurtleStates state { get{return _state;} }

    override public float width{get{ return _body.width; }}
    override public float height{get{ return _body.height; }}

}
#endif
