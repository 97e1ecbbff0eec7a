/*
 * Declares the game's particle lists, one for each kind: Particle, ParticlePart, Particle3D and
 * ParticleSp. There are also several separate lists of plain Particle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
	public partial class Main : Game
	{
		// Particle lists.
		public static List<Particle> particles = new List<Particle>();
		/// <summary>
		/// Each of the eleven lists is static and created empty, so all code shares the same
		/// instances.
		/// </summary>
		public static List<ParticlePart> particlesparts = new List<ParticlePart>();
		public static List<Particle3D> particle3d = new List<Particle3D>();
		/// <summary>
		/// Eight lists share the Particle type. Here, the list a particle sits in is the only thing
		/// that sets it apart.
		/// </summary>
		public static List<Particle> particlesunder = new List<Particle>();
		public static List<Particle> particleswater = new List<Particle>();
		public static List<ParticleSp> particlesspecial = new List<ParticleSp>();
		public static List<Particle> particlescolor = new List<Particle>();
		public static List<Particle> particlesalphaunder = new List<Particle>();
		public static List<Particle> particlesdistort = new List<Particle>();
		public static List<Particle> particlesalpha = new List<Particle>();
		public static List<Particle> particleshockwave = new List<Particle>();
	}
}
