/*
 * Groups one emitter's settings as public fields. These cover spawn position, speed, angle,
 * acceleration, lifespan, colour, size and rotation, most paired with a variance, along with
 * emission counters, the atlas element and the container layer. It has no methods, so callers read
 * and write each field directly.
 */
using UnityEngine;

public class ParticleEmitter
{
    /// <summary>
    /// Defaults are inactive, the basic shader and no fade-in. Numeric fields without an
    /// initializer start at zero.
    /// </summary>
    public bool active = false;
    public FShader shader = FShader.Basic;
    public bool fadeParticlesIn = false;

    public ParticleTypes emitterType;
    public EmitterSpawnTypes spawnType;

    public Vector2 sourcePosition = Vector2.zero;
    public Vector2 sourcePositionVariance = Vector2.zero;
    public float sourceRadius = 0.0f;

    public EaseMethods moveEaseMethod;

    public float speed;
    public float speedVariance;
    public float angle;
    public float angleVariance;
    public float radialAcceleration;
    public float tangentialAcceleration;
    public float radialAccelVariance;
    public float tangentialAccelVariance;
    public Vector2 gravity = Vector2.zero;

    public float particleLifespan;
    public float particleLifespanVariance;

    /// <summary>
    /// These Color fields have no initializer, so they start as the all-zero struct value,
    /// including alpha, until set.
    /// </summary>
    public Color startColor;
    public Color startColorVariance;
    public Color finishColor;
    public Color finishColorVariance;
    public EaseMethods colorEaseMethod;

    public float startParticleSize;
    public float startParticleSizeVariance;
    public float finishParticleSize;
    public float finishParticleSizeVariance;
    public EaseMethods particleSizeEaseMethod;

    public int maxParticles;
    public int particleCount;
    public float emissionRate;
    public float emitCounter;
    public float elapsedTime = 0.0f;
    public float duration = 0.0f;

    public float rotationStart;
    public float rotationStartVariance;
    public float rotationEnd;
    public float rotationEndVariance;
    public EaseMethods rotationEaseMethod;
    public RotationTypes rotationType;

    public float maxRadius = 0.0f;
    public float maxRadiusVariance = 0.0f;
    public float radiusSpeed = 0.0f;
    public float minRadius = 0.0f;

    public float rotatePerSecond = 0.0f;
    public float rotatePerSecondVariance = 0.0f;

    /// <summary>
    /// Presumably the element and container given to spawned particles; nothing in this class uses
    /// them itself.
    /// </summary>
    public FAtlasElement element;

    public FContainer layer;
}
