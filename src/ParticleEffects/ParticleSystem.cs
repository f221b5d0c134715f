using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleEffects {
  /// <summary>
  /// Base of the particle effects: a fixed pool of particles, bursts emitted at a point, and the
  /// live ones moved and drawn. Subclasses set the ranges in InitializeConstants.
  /// </summary>
  public abstract class ParticleSystem {
    private static Random random = new Random();

    private Texture2D texture;
    private Vector2 origin;
    private float scale;
    private Particle[] particles;
    private Queue<Particle> freeParticles;

    protected string textureFilename;
    protected float minInitialSpeed, maxInitialSpeed;
    protected float minAcceleration, maxAcceleration;
    protected float minLifetime, maxLifetime;
    protected float minScale, maxScale;
    protected int minNumParticles, maxNumParticles;
    protected float minRotationSpeed, maxRotationSpeed;
    protected BlendState spriteBlendMode;

    /// <summary>
    /// Room for howManyEffects bursts of the largest size at once; scale multiplies every
    /// particle's size.
    /// </summary>
    protected ParticleSystem( int howManyEffects, Texture2D texture, float scale ) {
      this.texture = texture;
      this.scale = scale;
      origin = new Vector2( texture.Width / 2f, texture.Height / 2f );
      InitializeConstants();

      particles = new Particle[ howManyEffects * maxNumParticles ];
      freeParticles = new Queue<Particle>( particles.Length );
      for( int i = 0; i < particles.Length; i++ ) {
        particles[ i ] = new Particle();
        freeParticles.Enqueue( particles[ i ] );
      }
    }

    protected abstract void InitializeConstants();

    public static float RandomBetween( float min, float max ) {
      return min + (float)random.NextDouble() * ( max - min );
    }

    protected virtual Vector2 PickRandomDirection() {
      float angle = RandomBetween( 0, MathHelper.TwoPi );
      return new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) );
    }

    protected virtual void InitializeParticle( Particle p, Vector2 where ) {
      Vector2 direction = PickRandomDirection();
      float velocity = RandomBetween( minInitialSpeed, maxInitialSpeed );
      float acceleration = RandomBetween( minAcceleration, maxAcceleration );
      float lifetime = RandomBetween( minLifetime, maxLifetime );
      float particleScale = RandomBetween( minScale, maxScale ) * scale;
      float rotationSpeed = RandomBetween( minRotationSpeed, maxRotationSpeed );

      p.Initialize( where, velocity * direction, acceleration * direction, lifetime, particleScale, rotationSpeed );
    }

    /// <summary>
    /// Emits between minNumParticles and maxNumParticles at where, fewer when the pool runs out.
    /// </summary>
    public void AddParticles( Vector2 where ) {
      int numParticles = random.Next( minNumParticles, maxNumParticles + 1 );
      for( int i = 0; i < numParticles && freeParticles.Count > 0; i++ ) {
        InitializeParticle( freeParticles.Dequeue(), where );
      }
    }

    public void Update( GameTime gameTime ) {
      float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
      foreach( Particle p in particles ) {
        if( p.Active ) {
          p.Update( dt );
          if( !p.Active )
            freeParticles.Enqueue( p );
        }
      }
    }

    /// <summary>
    /// Called inside the caller's Begin and End: ends that batch, draws in this system's blend
    /// state, then begins a plain batch again for the caller.
    /// </summary>
    public void Draw( SpriteBatch spriteBatch ) {
      spriteBatch.End();
      spriteBatch.Begin( SpriteSortMode.Deferred, spriteBlendMode );
      foreach( Particle p in particles ) {
        if( p.Active )
          spriteBatch.Draw( texture, p.Position, null, Color.White, p.Rotation, origin, p.Scale, SpriteEffects.None, 0.0f );
      }
      spriteBatch.End();
      spriteBatch.Begin();
    }
  }
}
