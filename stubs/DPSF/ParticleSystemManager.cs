// Stand-in for DPSF's ParticleSystemManager (the DPSF particle framework cannot be had here): a list
// of particle systems updated, placed and drawn together.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DPSF
{
    public class ParticleSystemManager
    {
        private readonly List<IDPSFParticleSystem> mcParticleSystems = new List<IDPSFParticleSystem>();

        public void AddParticleSystem(IDPSFParticleSystem cParticleSystem)
        {
            mcParticleSystems.Add(cParticleSystem);
        }

        /// <summary>
        /// Takes the system out of the list; it is not destroyed.
        /// </summary>
        public void RemoveParticleSystem(IDPSFParticleSystem cParticleSystem)
        {
            mcParticleSystems.Remove(cParticleSystem);
        }

        /// <summary>
        /// Updates every system (an uninitialized one does nothing), in the order they were added.
        /// </summary>
        public void UpdateAllParticleSystems(float fElapsedTimeInSeconds)
        {
            foreach (IDPSFParticleSystem cParticleSystem in mcParticleSystems)
                cParticleSystem.Update(fElapsedTimeInSeconds);
        }

        public void SetWorldViewProjectionMatricesForAllParticleSystems(Matrix cWorld, Matrix cView, Matrix cProjection)
        {
            foreach (IDPSFParticleSystem cParticleSystem in mcParticleSystems)
                cParticleSystem.SetWorldViewProjectionMatrices(cWorld, cView, cProjection);
        }

        public void SetCameraPositionForAllParticleSystems(Vector3 cCameraPosition)
        {
            foreach (IDPSFParticleSystem cParticleSystem in mcParticleSystems)
                cParticleSystem.SetCameraPosition(cCameraPosition);
        }

        /// <summary>
        /// Draws every system (an uninitialized one draws nothing), in the order they were added.
        /// </summary>
        public void DrawAllParticleSystems()
        {
            foreach (IDPSFParticleSystem cParticleSystem in mcParticleSystems)
                cParticleSystem.Draw();
        }
    }
}
