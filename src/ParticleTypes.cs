/*
 * Particle motion models: Gravity, Linear or Radial, with Gravity as zero.
 */
using UnityEngine;

public enum ParticleTypes
{
	Gravity,
	Linear,
	Radial
}
