/*
 * Emits and updates particles for one owner, within limits on particles and emitters.
 * AddParticleEmitter makes an emitter that the caller then configures. Each Update emits particles
 * for active emitters at their rate, ages all live particles, returns expired ones to a pool, and
 * moves and styles the rest by each particle's type. Particles keep positions in the owner's units
 * and are drawn shifted by the offsets passed to Update.
 */
using System.Collections.Generic;
using UnityEngine;

// The particle emitters of one owner; positions are in the owner's units
public class ParticleSystems
{
	private int _maxParticles;
	private int _maxEmitters;
	private List<ParticleEmitter> _emitters = new List<ParticleEmitter>();
	private List<Particle> _particles = new List<Particle>();
	/// <summary>
	/// Expired particles are kept here and reused by Emit before any new Particle is made.
	/// </summary>
	private List<Particle> _pool = new List<Particle>();

	public ParticleSystems(int maxParticles, int maxEmitters)
	{
		_maxParticles = maxParticles;
		_maxEmitters = maxEmitters;
	}

	// Emitters that are done make room for the new one; when all are busy, the oldest stops emitting
	public ParticleEmitter AddParticleEmitter(string elementName, FContainer layer)
	{
		// Only emitters that are inactive and have no live particles are dropped, so a stopped
		// emitter stays until its particles are gone.
		_emitters.RemoveAll(e => !e.active && e.particleCount <= 0);
		if(_emitters.Count >= _maxEmitters)
		{
			// At the limit the oldest emitter is stopped and dropped from the list, but its live
			// particles keep updating through their own reference to it.
			_emitters[0].active = false;
			_emitters.RemoveAt(0);
		}

		ParticleEmitter emitter = new ParticleEmitter();
		emitter.element = Futile.atlasManager.GetElementWithName(elementName);
		emitter.layer = layer;
		emitter.active = true;
		_emitters.Add(emitter);
		return emitter;
	}

	// It stops emitting; its particles live on
	public void KillEmitter(ParticleEmitter emitter)
	{
		emitter.active = false;
	}

	public bool HasActiveEmitters()
	{
		// True while any particle is alive, even when every emitter has stopped.
		return _particles.Count > 0 || _emitters.Exists(e => e.active);
	}

	public void Update(float time, float offsetX, float offsetY)
	{
		foreach(ParticleEmitter emitter in _emitters)
		{
			if(!emitter.active)
			{
				continue;
			}

			emitter.elapsedTime += time;

			if(emitter.emissionRate > 0)
			{
				// Each particle takes 1/emissionRate seconds; at 20 per second and 0.12 s elapsed,
				// two are emitted and 0.02 s carries over.
				float rate = 1f / emitter.emissionRate;
				emitter.emitCounter += time;
				// Emission also stops at the emitter's own maxParticles and at the shared
				// _maxParticles.
				while(emitter.emitCounter >= rate && emitter.particleCount < emitter.maxParticles && _particles.Count < _maxParticles)
				{
					Emit(emitter, offsetX, offsetY);
					emitter.emitCounter -= rate;
				}
				// The carry-over is capped at one interval, so time spent at a limit never bursts
				// out in many particles at once.
				emitter.emitCounter = Mathf.Min(emitter.emitCounter, rate);
			}

			// A duration of zero or less keeps the emitter running until it is stopped.
			if(emitter.duration > 0 && emitter.elapsedTime >= emitter.duration)
			{
				emitter.active = false;
			}
		}

		// Walking backwards lets RemoveAt drop expired particles without skipping the next one.
		for(int i = _particles.Count - 1; i >= 0; i--)
		{
			Particle particle = _particles[i];
			particle.timeLived += time;

			if(particle.timeLived >= particle.timeToLive)
			{
				particle.RemoveFromContainer();
				// Each emitter's count goes down here so it can emit again and so
				// AddParticleEmitter can tell when it is finished.
				particle.emitter.particleCount--;
				_particles.RemoveAt(i);
				_pool.Add(particle);
				continue;
			}

			UpdateParticle(particle, time, offsetX, offsetY);
		}
	}

	// The emitter's fields are read now, so changes after AddParticleEmitter (shader, position) count
	private void Emit(ParticleEmitter emitter, float offsetX, float offsetY)
	{
		Particle particle;
		if(_pool.Count > 0)
		{
			particle = _pool[_pool.Count - 1];
			_pool.RemoveAt(_pool.Count - 1);
			// A reused particle may have come from another emitter, so its element is set again.
			particle.element = emitter.element;
		}
		else
		{
			particle = new Particle(emitter.element);
		}

		particle.shader = emitter.shader;
		particle.emitter = emitter;
		particle.type = emitter.emitterType;
		particle.timeLived = 0;
		particle.progress = 0;
		// The lifetime is at least 0.01 seconds, which keeps the progress division in
		// UpdateParticle off zero.
		particle.timeToLive = Mathf.Max(0.01f, emitter.particleLifespan + emitter.particleLifespanVariance * NMRandom.Neg());

		Vector2 source = emitter.sourcePosition;
		if(emitter.spawnType == EmitterSpawnTypes.Circle)
		{
			float spawnAngle = NMRandom.Float(Mathf.PI * 2f);
			// Circle spawns start on a ring of sourceRadius around the source position.
			source = source + new Vector2(Mathf.Cos(spawnAngle), Mathf.Sin(spawnAngle)) * emitter.sourceRadius;
		}
		particle.startPos = source + new Vector2(emitter.sourcePositionVariance.x * NMRandom.Neg(), emitter.sourcePositionVariance.y * NMRandom.Neg());
		particle.position = particle.startPos;

		float angle = NMMath.DegreesToRadians(emitter.angle + emitter.angleVariance * NMRandom.Neg());
		float speed = emitter.speed + emitter.speedVariance * NMRandom.Neg();
		particle.direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * speed;
		// endPos is where constant speed would end after the lifetime; only Linear particles use
		// it.
		particle.endPos = particle.startPos + particle.direction * particle.timeToLive;
		particle.moveEaseMethod = emitter.moveEaseMethod;
		particle.radialAcceleration = emitter.radialAcceleration + emitter.radialAccelVariance * NMRandom.Neg();
		particle.tangentialAcceleration = emitter.tangentialAcceleration + emitter.tangentialAccelVariance * NMRandom.Neg();

		particle.angle = angle;
		particle.radius = emitter.maxRadius + emitter.maxRadiusVariance * NMRandom.Neg();
		particle.radiusDelta = emitter.radiusSpeed;
		particle.degreesPerSecond = emitter.rotatePerSecond + emitter.rotatePerSecondVariance * NMRandom.Neg();

		particle.colorStart = VaryColor(emitter.startColor, emitter.startColorVariance);
		particle.colorFinish = VaryColor(emitter.finishColor, emitter.finishColorVariance);
		particle.colorEaseMethod = emitter.colorEaseMethod;

		particle.particleSizeStart = Mathf.Max(0, emitter.startParticleSize + emitter.startParticleSizeVariance * NMRandom.Neg());
		particle.particleSizeFinish = Mathf.Max(0, emitter.finishParticleSize + emitter.finishParticleSizeVariance * NMRandom.Neg());
		particle.particleSizeEaseMethod = emitter.particleSizeEaseMethod;

		particle.rotationStart = emitter.rotationStart + emitter.rotationStartVariance * NMRandom.Neg();
		particle.rotationFinish = emitter.rotationEnd + emitter.rotationEndVariance * NMRandom.Neg();
		particle.rotationEaseMethod = emitter.rotationEaseMethod;

		emitter.particleCount++;
		_particles.Add(particle);
		emitter.layer.AddChild(particle);

		// Running an update with zero time places and colors the particle before its first frame.
		UpdateParticle(particle, 0, offsetX, offsetY);
	}

	private Color VaryColor(Color color, Color variance)
	{
		return new Color(
			Mathf.Clamp01(color.r + variance.r * NMRandom.Neg()),
			Mathf.Clamp01(color.g + variance.g * NMRandom.Neg()),
			Mathf.Clamp01(color.b + variance.b * NMRandom.Neg()),
			Mathf.Clamp01(color.a + variance.a * NMRandom.Neg()));
	}

	private void UpdateParticle(Particle particle, float time, float offsetX, float offsetY)
	{
		// Progress is the share of the lifetime used, from 0 at birth to 1 at expiry.
		particle.progress = Mathf.Clamp01(particle.timeLived / particle.timeToLive);
		float progress = particle.progress;

		switch(particle.type)
		{
			case ParticleTypes.Gravity:
				// Radial acceleration pushes away from where the particle was born, tangential turns around it
				Vector2 radial = (particle.position - particle.startPos).normalized;
				Vector2 tangential = new Vector2(-radial.y, radial.x);
				Vector2 acceleration = radial * particle.radialAcceleration + tangential * particle.tangentialAcceleration + particle.emitter.gravity;
				particle.direction = particle.direction + acceleration * time;
				particle.position = particle.position + particle.direction * time;
				break;
			case ParticleTypes.Radial:
				// Circles around where it was born, the radius changing by radiusSpeed down to minRadius
				particle.angle += NMMath.DegreesToRadians(particle.degreesPerSecond) * time;
				particle.radius = Mathf.Max(particle.emitter.minRadius, particle.radius + particle.radiusDelta * time);
				particle.position = particle.startPos + new Vector2(Mathf.Cos(particle.angle), Mathf.Sin(particle.angle)) * particle.radius;
				break;
			case ParticleTypes.Linear:
				particle.position.x = NMMath.Lerp_ease(particle.startPos.x, particle.endPos.x, progress, particle.moveEaseMethod);
				particle.position.y = NMMath.Lerp_ease(particle.startPos.y, particle.endPos.y, progress, particle.moveEaseMethod);
				break;
		}

		// The drawn position is the stored position minus the owner's offset.
		particle.x = particle.position.x - offsetX;
		particle.y = particle.position.y - offsetY;

		float size = NMMath.Lerp_ease(particle.particleSizeStart, particle.particleSizeFinish, progress, particle.particleSizeEaseMethod);
		// Sizes are in pixels of the element's source width; a size of 32 on a 16-wide element
		// gives scale 2.
		particle.scale = size / particle.element.sourceSize.x;

		if(particle.emitter.rotationType == RotationTypes.PerSecond)
		{
			// In PerSecond mode rotationFinish is a rate, added once for each second lived.
			particle.rotation = particle.rotationStart + particle.rotationFinish * particle.timeLived;
		}
		else
		{
			particle.rotation = NMMath.Lerp_ease(particle.rotationStart, particle.rotationFinish, progress, particle.rotationEaseMethod);
		}

		Color start = particle.colorStart;
		Color finish = particle.colorFinish;
		EaseMethods ease = particle.colorEaseMethod;
		particle.color = new Color(NMMath.Lerp_ease(start.r, finish.r, progress, ease), NMMath.Lerp_ease(start.g, finish.g, progress, ease), NMMath.Lerp_ease(start.b, finish.b, progress, ease));

		float alpha = NMMath.Lerp_ease(start.a, finish.a, progress, ease);
		if(particle.emitter.fadeParticlesIn)
		{
			// Fade-in covers the first fifth of the life; at progress 0.1 alpha is halved.
			alpha *= Mathf.Clamp01(progress * 5f);
		}
		particle.alpha = alpha;
	}
}
