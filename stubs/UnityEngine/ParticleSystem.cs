// Stand-in for UnityEngine.ParticleSystem (Unity engine): its modules' settings as plain state; emits nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private MinMaxCurve startRotation;
        private float simulationSpeed = 1f;
        private bool emissionEnabled = true;
        private MinMaxCurve rateOverTime = new MinMaxCurve { constant = 10f };
        private float rateOverTimeMultiplier = 1f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }

        /// <summary>A view of the system's main settings: what is set on it is set on the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startRotation
            {
                get { return system.startRotation; }
                set { system.startRotation = value; }
            }

            public float simulationSpeed
            {
                get { return system.simulationSpeed; }
                set { system.simulationSpeed = value; }
            }
        }

        /// <summary>A view of the system's emission settings: what is set on it is set on the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.rateOverTime; }
                set { system.rateOverTime = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return system.rateOverTimeMultiplier; }
                set { system.rateOverTimeMultiplier = value; }
            }
        }

        /// <summary>A constant value (the curve modes are not used).</summary>
        public struct MinMaxCurve
        {
            private float value;

            public float constant
            {
                get { return value; }
                set { this.value = value; }
            }

            public float constantMax
            {
                get { return value; }
                set { this.value = value; }
            }
        }
    }
}
