using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ParticleEffects
{
    /// <summary>
    /// A variation on the basic particle system, moving all particles
    /// in a constant direction instead of exploding them in every direction
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(int howManyEffects, Texture2D myTexture, float scale)
            : base(howManyEffects, myTexture, scale)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            // set the speed range of particles in this system.
            minInitialSpeed = 5;
            maxInitialSpeed = 20;

            // set acceleration values.
            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            // set lifetime values.
            minLifetime = 1f;
            maxLifetime = 3f;

            // set scale values.
            minScale = .1f;
            maxScale = .5f;

            // set the number of particles that will be emitted each time
            minNumParticles = 4;
            maxNumParticles = 6;

            // control the rotation speed of particles.
            minRotationSpeed = -MathHelper.PiOver4 / 2.0f;
            maxRotationSpeed = MathHelper.PiOver4 / 2.0f;

            // this effect looks better if we don't use additive blending.
            // but, we still want particles to be blended with what is already
            // on the canvas. So, alpha blending is chosen.
            spriteBlendMode = BlendState.AlphaBlend;
        }

        /// <summary>
        /// Angles between 80 and 100 degrees point nearly straight up on screen, with a small
        /// sideways spread.
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            // start with a standard random direction.
            float angle = RandomBetween(
                MathHelper.ToRadians(80),
                MathHelper.ToRadians(100));
            Vector2 direction = Vector2.Zero;

            // and return a vector with that angle.
            // note the negation of the Y component due to the reversed Y axis.
            direction.X = (float)Math.Cos(angle);
            // Screen Y grows downward, so the sine is negated to make the plume rise.
            direction.Y = -(float)Math.Sin(angle);
            return direction;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // A sideways acceleration of 10 to 50 is added to what the base class sets, so the
            // smoke drifts to the right.
            p.Acceleration.X += RandomBetween(10f, 50f); //wind
        }
    }
}
