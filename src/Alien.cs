/*
 * Character made of a body and a blink overlay. Update counts down a random interval of 1 to 4
 * time units, then shows the overlay while 0.1 units of blink time run out.
 */
using UnityEngine;

public class Alien : FContainer
{
    private FSprite _body;
    private FSprite _blink;
    private float _blinkTime;
    private float _nextBlinkIn;

    public Alien()
    {
        _body = new FSprite("Alien");
        AddChild(_body);

        _blink = new FSprite("Alien_Blink");
        _blink.isVisible = false;
        AddChild(_blink);
    }

    public void Update(float time)
    {
        _nextBlinkIn -= time;
        if (_nextBlinkIn < 0f)
        {
            _blinkTime += 0.1f;
            _nextBlinkIn = NMRandom.Range(1f, 4f);
        }

        if (_blinkTime > 0f)
        {
            _blinkTime -= time;
        }
        _blink.isVisible = _blinkTime > 0f;
    }
}
