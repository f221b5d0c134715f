/*
 * Sets up a smoke particle effect by filling in the base particle system's tuning values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleEffects {
  public class ExplosionSmokeParticleSystem : ParticleSystem {
    public ExplosionSmokeParticleSystem( int howManyEffects, Texture2D myTexture, float scale )
      : base( howManyEffects, myTexture, scale ) {
    }

    protected override void InitializeConstants() {
      // The base system loads its texture by this name.
      textureFilename = "smoke";

      minInitialSpeed = 20;
      maxInitialSpeed = 200;

      minAcceleration = -10;
      maxAcceleration = -50;

      minLifetime = 1.0f;
      maxLifetime = 2.5f;

      minScale = 0.25f;
      maxScale = 0.5f;

      // Each effect spawns between 10 and 20 particles that live 1 to 2.5 seconds each.
      minNumParticles = 10;
      maxNumParticles = 20;

      // Each particle spins at a random rate of up to π/4 radians in either direction.
      minRotationSpeed = -MathHelper.PiOver4;
      maxRotationSpeed = MathHelper.PiOver4;

      spriteBlendMode = BlendState.AlphaBlend;
    }
  }
}
