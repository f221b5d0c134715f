/*
 * Sets up the shared particle system for a kill burst: 20 to 25 particles with additive blending,
 * initial speeds from 40 to 500, spin of up to π/4 either way, and lifetimes of a quarter to half
 * a second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ParticleEffects
{
    /// <summary>
    /// Custom particle system for creating an explosion.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(int howManyEffects, Texture2D myTexture, float scale)
            : base(howManyEffects, myTexture, scale)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "explosion";

            minInitialSpeed = 40;
            maxInitialSpeed = 500;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = .25f;
            maxLifetime = .5f;

            minScale = .1f;
            maxScale = .35f;

            minNumParticles = 20;
            maxNumParticles = 25;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.Additive;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // A constant acceleration of −velocity / lifetime brings each particle to rest just as
            // it expires, e.g. speed 400 with lifetime 0.5 gets 800 against its motion.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
    }
}
