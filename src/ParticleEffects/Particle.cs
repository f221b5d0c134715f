using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleEffects {
  /// <summary>
  /// Plain state holder; the particle system drives it through Initialize and Update.
  /// </summary>
  public class Particle {
    public Vector2 Position, Velocity, Acceleration;

    // Information used over the lifetime of the particle.
    private float lifetime;
    private float timeSinceStart;
    private float scale;

    // Rotation information for the particle.
    private float rotation;
    private float rotationSpeed;

    public float Lifetime {
      get { return lifetime; }
      set { lifetime = value; }
    }

    public float TimeSinceStart {
      get { return timeSinceStart; }
      set { timeSinceStart = value; }
    }

    public float Scale {
      get { return scale; }
      set { scale = value; }
    }

    public float Rotation {
      get { return rotation; }
      set { rotation = value; }
    }

    public float RotationSpeed {
      get { return rotationSpeed; }
      set { rotationSpeed = value; }
    }

    /// <summary>
    /// False once TimeSinceStart reaches Lifetime; a lifetime of zero or less is inactive at once.
    /// </summary>
    public bool Active {
      get { return TimeSinceStart < Lifetime; }
    }

    /// <summary>
    /// Resets every field, including elapsed time, so one instance can be reused for a new
    /// particle.
    /// </summary>
    public void Initialize( Vector2 position, Vector2 velocity,
                            Vector2 acceleration, float lifetime,
                            float scale, float rotationSpeed ) {
      // Set the simulation constants.
      Position = position;
      Velocity = velocity;
      Acceleration = acceleration;
      Lifetime = lifetime;
      Scale = scale;
      RotationSpeed = rotationSpeed;

      // Reset the time.
      TimeSinceStart = 0.0f;

      // Pick a random starting rotation.
      Rotation = ParticleSystem.RandomBetween( 0.0f, MathHelper.TwoPi );
    }

    // Update the Particle state. Normally I try to avoid any update code on
    // the particles themselves, as it is usually more efficient to manipulate
    // then en masse on the ParticleSystem, but there are situations such as
    // this where it is very hard to build a good interface without going
    // overboard with hard to understand abstractions.
    public void Update( float dt ) {
      // Velocity changes before position, so the move uses the new velocity. Example: v=0, a=10,
      // dt=0.1 gives v=1 and a move of 0.1.
      Velocity += Acceleration * dt;
      Position += Velocity * dt;
      Rotation += RotationSpeed * dt;

      // dt must use the same units as Lifetime.
      TimeSinceStart += dt;
    }
  }
}
