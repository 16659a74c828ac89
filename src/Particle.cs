/*
 * Extends FSprite with per-particle state: start and finish values with ease methods for movement,
 * colour, rotation and size, radial-motion fields, and lifetime counters.
 */
using UnityEngine;

public class Particle : FSprite
{
    public ParticleTypes type;

    public ParticleEmitter emitter;
    public float progress;

    public Vector2 position;
    public Vector2 direction;
    public Vector2 startPos;
    public Vector2 endPos;

    public EaseMethods moveEaseMethod;

    public Color colorStart;
    public Color colorFinish;
    public EaseMethods colorEaseMethod;

    public float rotationStart;
    public float rotationFinish;
    public EaseMethods rotationEaseMethod;

    public float radialAcceleration = 0.0f;
    public float tangentialAcceleration = 0.0f;
    public float radius;
    public float radiusDelta;
    public float angle;
    public float degreesPerSecond;

    public float particleSizeStart;
    public float particleSizeFinish;
    public EaseMethods particleSizeEaseMethod;

    public float timeToLive;
    public float timeLived;

    /// <summary>
    /// Passes the atlas element to the FSprite constructor. Every other field keeps its default
    /// until the caller sets it.
    /// </summary>
    public Particle(FAtlasElement element) : base(element) {}
}
