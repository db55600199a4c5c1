// Stand-in for DPSF's particle and particle-system event lists (the DPSF particle framework cannot
// be had here): functions a particle system runs on its particles, or on itself, as time passes.
using System;
using System.Collections.Generic;

namespace DPSF
{
    /// <summary>
    /// Functions run on every living particle: every-time events on each update (lower order
    /// first), normalized timed events once, when the particle's NormalizedElapsedTime passes
    /// their time.
    /// </summary>
    public class CParticleEvents<TParticle> where TParticle : DPSFParticle
    {
        private readonly List<KeyValuePair<int, Action<TParticle, float>>> mcEveryTimeEvents =
            new List<KeyValuePair<int, Action<TParticle, float>>>();
        private readonly List<KeyValuePair<float, Action<TParticle, float>>> mcNormalizedTimedEvents =
            new List<KeyValuePair<float, Action<TParticle, float>>>();

        public void AddEveryTimeEvent(Action<TParticle, float> cFunction, int iExecutionOrder = 0)
        {
            int i = mcEveryTimeEvents.FindLastIndex(e => e.Key <= iExecutionOrder) + 1;
            mcEveryTimeEvents.Insert(i, new KeyValuePair<int, Action<TParticle, float>>(iExecutionOrder, cFunction));
        }

        public void AddNormalizedTimedEvent(float fNormalizedTime, Action<TParticle, float> cFunction)
        {
            mcNormalizedTimedEvents.Add(new KeyValuePair<float, Action<TParticle, float>>(fNormalizedTime, cFunction));
        }

        public void RemoveAllEvents()
        {
            mcEveryTimeEvents.Clear();
            mcNormalizedTimedEvents.Clear();
        }

        internal void Update(TParticle cParticle, float fOldNormalizedTime, float fElapsedTimeInSeconds)
        {
            foreach (var cEvent in mcEveryTimeEvents)
                cEvent.Value(cParticle, fElapsedTimeInSeconds);

            float fNewNormalizedTime = cParticle.NormalizedElapsedTime;
            foreach (var cEvent in mcNormalizedTimedEvents)
            {
                if (cEvent.Key >= fOldNormalizedTime && cEvent.Key < fNewNormalizedTime)
                    cEvent.Value(cParticle, fElapsedTimeInSeconds);
            }
        }
    }

    /// <summary>
    /// Functions run on the particle system itself, each once when the system's clock passes its
    /// time. With a Lifetime, the system's life ends there as EndOfLifeOption says.
    /// </summary>
    public class CParticleSystemEvents
    {
        public enum EParticleSystemEndOfLifeOptions
        {
            /// <summary>The clock runs on; the timed events do not fire again.</summary>
            Nothing,
            /// <summary>The clock goes back to zero and the timed events fire again.</summary>
            Repeat,
            /// <summary>The system is destroyed.</summary>
            Destroy
        }

        public class CLifetimeData
        {
            public EParticleSystemEndOfLifeOptions EndOfLifeOption = EParticleSystemEndOfLifeOptions.Nothing;

            /// <summary>
            /// Seconds; 0 for no end.
            /// </summary>
            public float Lifetime;
        }

        private readonly List<KeyValuePair<float, Action<float>>> mcTimedEvents = new List<KeyValuePair<float, Action<float>>>();

        public CLifetimeData LifetimeData = new CLifetimeData();

        /// <summary>
        /// Seconds since the system was initialized (or last repeated).
        /// </summary>
        internal float ElapsedTime;

        public void AddTimedEvent(float fTime, Action<float> cFunction)
        {
            int i = mcTimedEvents.FindLastIndex(e => e.Key <= fTime) + 1;
            mcTimedEvents.Insert(i, new KeyValuePair<float, Action<float>>(fTime, cFunction));
        }

        public void RemoveAllEvents()
        {
            mcTimedEvents.Clear();
        }

        /// <summary>
        /// Advances the clock and fires the events passed; true when the system must be destroyed.
        /// </summary>
        internal bool Update(float fElapsedTimeInSeconds)
        {
            float fStart = ElapsedTime;
            ElapsedTime += fElapsedTimeInSeconds;
            while (true)
            {
                bool bEnded = LifetimeData.Lifetime > 0 && ElapsedTime >= LifetimeData.Lifetime &&
                    LifetimeData.EndOfLifeOption != EParticleSystemEndOfLifeOptions.Nothing;
                float fEnd = bEnded ? LifetimeData.Lifetime : ElapsedTime;
                foreach (var cEvent in mcTimedEvents)
                {
                    if (cEvent.Key >= fStart && cEvent.Key < fEnd)
                        cEvent.Value(fElapsedTimeInSeconds);
                }

                if (!bEnded)
                    return false;
                if (LifetimeData.EndOfLifeOption == EParticleSystemEndOfLifeOptions.Destroy)
                    return true;
                ElapsedTime -= LifetimeData.Lifetime;
                fStart = 0;
            }
        }
    }
}
