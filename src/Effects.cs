using UnityEngine;

// The InitEmitter methods set up an emitter just made by ParticleSystems.AddParticleEmitter
public static class Effects
{
	// A burst's particles all leave in its first frame
	private const float BURST_DURATION = 0.01f;
	private const float BURST_RATE = 10000f;

	// The pages' buttons: a big one with its text in the buttons' font and colour, a small one in the headers' colour
	public static FButton CreateBigButton(string element, string text)
	{
		FButton button = new FButtonScale(element, 10);
		button.AddLabel("Font", text, Defines.BUTTON_TEXT_COLOR);
		return button;
	}

	public static FButton CreateSmallButton(string element, string text)
	{
		FButton button = new FButtonScale(element, 10);
		button.AddLabel("Font_Small", text, Defines.HEADER_TEXT_COLOR);
		return button;
	}

	// A punch: the word pops up in front, turned a little, and fades; a burst of the colour goes off behind it
	public static void CreateHit(ParticleSystems particleSystem, FContainer front, FContainer back, Vector2 pos, Color color, string word)
	{
		FLabel label = new FLabel("Font", word);
		label.color = color;
		label.x = pos.x;
		label.y = pos.y;
		label.scale = 0.5f;
		label.rotation = NMRandom.Range(-20f, 20f);
		front.AddChild(label);

		Go.to(label, 0.15f, new TweenConfig().floatProp("scale", 1.2f).setEaseType(EaseType.BackOut));
		Go.to(label, 0.3f, new TweenConfig().floatProp("alpha", 0).setDelay(0.35f).removeWhenComplete());

		ParticleEmitter emitter = particleSystem.AddParticleEmitter("Hit", back);
		InitEmitter_Fish_Hit(emitter, pos, 0);
		emitter.maxParticles = 10;
		emitter.startColor = color;
		emitter.finishColor = new Color(color.r, color.g, color.b, 0);
	}

	//----- Particles

	// What every effect starts from: white particles that fade out, everything eased linearly. A duration of
	// BURST_DURATION with BURST_RATE gives a burst; a duration of 0 and a rate gives a stream until killed.
	private static void Setup(ParticleEmitter emitter, Vector2 pos, ParticleTypes type, int maxParticles, float emissionRate, float duration, float lifespan)
	{
		emitter.emitterType = type;
		emitter.spawnType = EmitterSpawnTypes.Point;
		emitter.sourcePosition = pos;
		emitter.maxParticles = maxParticles;
		emitter.emissionRate = emissionRate;
		emitter.duration = duration;
		emitter.elapsedTime = 0;
		emitter.emitCounter = 0;
		emitter.particleLifespan = lifespan;
		emitter.particleLifespanVariance = lifespan * 0.25f;

		emitter.startColor = Color.white;
		emitter.finishColor = new Color(1, 1, 1, 0);
		emitter.colorEaseMethod = EaseMethods.easeMethodLinear;
		emitter.particleSizeEaseMethod = EaseMethods.easeMethodLinear;
		emitter.rotationEaseMethod = EaseMethods.easeMethodLinear;
		emitter.moveEaseMethod = EaseMethods.easeMethodLinear;
		emitter.rotationType = RotationTypes.StartEnd;
	}

	// A glow that grows to scale times its size and fades
	private static void InitHalo(ParticleEmitter emitter, Vector2 pos, float scale, float lifespan)
	{
		Setup(emitter, pos, ParticleTypes.Linear, 1, BURST_RATE, BURST_DURATION, lifespan);
		emitter.particleLifespanVariance = 0;
		emitter.startParticleSize = 0;
		emitter.finishParticleSize = emitter.element.sourceSize.x * scale;
		emitter.particleSizeEaseMethod = EaseMethods.easeMethodOutQuad;
		emitter.colorEaseMethod = EaseMethods.easeMethodInQuad;
	}

	// The fish's boost: a stream of puffs left behind it, until the boost ends
	public static void InitEmitter_Fish_Boost(ParticleEmitter emitter, Vector2 pos)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, 30, 60, 0, 0.5f);
		emitter.sourcePositionVariance = new Vector2(size * 0.1f, size * 0.1f);
		emitter.speed = 20;
		emitter.speedVariance = 10;
		emitter.angle = 180;
		emitter.angleVariance = 20;
		emitter.startParticleSize = size * 0.75f;
		emitter.startParticleSizeVariance = size * 0.2f;
		emitter.finishParticleSize = size * 0.25f;
		emitter.rotationStartVariance = 180;
		emitter.rotationEndVariance = 180;
	}

	// A bubble pops: small bubbles scatter from its rim and rise
	public static void InitEmitter_Bubble_Burst(ParticleEmitter emitter, Vector2 pos, float radius)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, 10, BURST_RATE, BURST_DURATION, 0.6f);
		emitter.spawnType = EmitterSpawnTypes.Circle;
		emitter.sourceRadius = radius;
		emitter.speed = 40;
		emitter.speedVariance = 20;
		emitter.angleVariance = 180;
		emitter.gravity = new Vector2(0, 60);
		emitter.startParticleSize = size * 0.5f;
		emitter.startParticleSizeVariance = size * 0.2f;
		emitter.finishParticleSize = size * 0.2f;
	}

	// A coin is collected: sparkles fly out about radius far and spin
	public static void InitEmitter_Coin_Collect_Sparkle_Blast(ParticleEmitter emitter, Vector2 pos, float radius)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, 12, BURST_RATE, BURST_DURATION, 0.4f);
		emitter.speed = radius / 0.4f;
		emitter.speedVariance = emitter.speed * 0.3f;
		emitter.angleVariance = 180;
		emitter.radialAcceleration = -emitter.speed;
		emitter.startParticleSize = size * 0.6f;
		emitter.startParticleSizeVariance = size * 0.2f;
		emitter.finishParticleSize = 0;
		emitter.rotationEnd = 360;
		emitter.rotationEndVariance = 180;
	}

	public static void initEmitter_Coin_Collect_Halo_Blast(ParticleEmitter emitter, Vector2 pos, float scale)
	{
		InitHalo(emitter, pos, scale, 0.35f);
	}

	// The fish breaks the surface or taps it: bubbles driven down that float back up
	public static void InitEmitter_Fish_Splash(ParticleEmitter emitter, Vector2 pos, int count)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, count, BURST_RATE, BURST_DURATION, 0.8f);
		emitter.sourcePositionVariance = new Vector2(size * 0.25f, size * 0.1f);
		emitter.speed = 50;
		emitter.speedVariance = 30;
		emitter.angle = 270;
		emitter.angleVariance = 70;
		emitter.gravity = new Vector2(0, 150);
		emitter.startColor = new Color(1, 1, 1, 0.8f);
		emitter.startParticleSize = size * 0.3f;
		emitter.startParticleSizeVariance = size * 0.15f;
		emitter.finishParticleSize = size * 0.15f;
	}

	// Something hits the fish (or a turtle): stars burst from the spot, around angle (degrees)
	public static void InitEmitter_Fish_Hit(ParticleEmitter emitter, Vector2 pos, float angle)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, 6, BURST_RATE, BURST_DURATION, 0.3f);
		emitter.speed = 80;
		emitter.speedVariance = 30;
		emitter.angle = angle;
		emitter.angleVariance = 180;
		emitter.startParticleSize = size * 0.5f;
		emitter.finishParticleSize = size;
		emitter.particleSizeEaseMethod = EaseMethods.easeMethodOutQuad;
		emitter.rotationStartVariance = 180;
		emitter.rotationEnd = 90;
		emitter.rotationEndVariance = 90;
	}

	// A level-up reward: count sparkles thrown up that fall away
	public static void InitEmitter_Level_Up_Reward_Sparkle(ParticleEmitter emitter, Vector2 pos, int count)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, count, BURST_RATE, BURST_DURATION, 0.8f);
		emitter.speed = 120;
		emitter.speedVariance = 60;
		emitter.angle = 90;
		emitter.angleVariance = 180;
		emitter.gravity = new Vector2(0, -200);
		emitter.startParticleSize = size * 0.5f;
		emitter.startParticleSizeVariance = size * 0.2f;
		emitter.finishParticleSize = 0;
		emitter.rotationEnd = 360;
		emitter.rotationEndVariance = 180;
	}

	// A star reaches the level bar: count little stars whirl out from it
	public static void initEmitter_Star_Collect(ParticleEmitter emitter, Vector2 pos, float count)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Radial, (int)count, BURST_RATE, BURST_DURATION, 0.6f);
		emitter.angleVariance = 180;
		emitter.radiusSpeed = 60;
		emitter.rotatePerSecond = 180;
		emitter.rotatePerSecondVariance = 90;
		emitter.startParticleSize = size * 0.5f;
		emitter.finishParticleSize = 0;
		emitter.rotationType = RotationTypes.PerSecond;
		emitter.rotationEnd = 360;
	}

	// The level bar is full: a ring of sparkles blasts out and slows down
	public static void InitEmitter_Level_Marker_Star_Blast(ParticleEmitter emitter, Vector2 pos)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, 24, BURST_RATE, BURST_DURATION, 0.7f);
		emitter.speed = 200;
		emitter.speedVariance = 80;
		emitter.angleVariance = 180;
		emitter.radialAcceleration = -150;
		emitter.startParticleSize = size * 0.6f;
		emitter.startParticleSizeVariance = size * 0.2f;
		emitter.finishParticleSize = 0;
		emitter.rotationEnd = 180;
		emitter.rotationEndVariance = 180;
	}

	// The new level shows: sparkles spray up from the marker and fall, until it is killed
	public static void InitEmitter_Level_Marker_Particle_Spray(ParticleEmitter emitter, Vector2 pos)
	{
		float size = emitter.element.sourceSize.x;
		Setup(emitter, pos, ParticleTypes.Gravity, 40, 30, 0, 1.2f);
		emitter.sourcePositionVariance = new Vector2(size * 0.3f, 0);
		emitter.fadeParticlesIn = true;
		emitter.speed = 150;
		emitter.speedVariance = 50;
		emitter.angle = 90;
		emitter.angleVariance = 45;
		emitter.gravity = new Vector2(0, -150);
		emitter.startParticleSize = size * 0.4f;
		emitter.startParticleSizeVariance = size * 0.1f;
		emitter.finishParticleSize = size * 0.1f;
		emitter.rotationEnd = 360;
		emitter.rotationEndVariance = 180;
	}

	public static void initEmitter_Level_Reward_Halo_Blast(ParticleEmitter emitter, Vector2 pos, float scale)
	{
		InitHalo(emitter, pos, scale, 0.5f);
	}

	public static void initEmitter_Powerup_Collect_Halo_Blast(ParticleEmitter emitter, Vector2 pos, float scale)
	{
		InitHalo(emitter, pos, scale, 0.5f);
	}
}
