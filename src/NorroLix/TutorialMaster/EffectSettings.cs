/*
 * Serializable settings for on-screen effects, each kind extending a shared base that holds an
 * on/off switch, an interact flag and a speed. The subclasses only add fields or change defaults
 * in their constructors, so an instance created with new starts from these values.
 */
using System;
using UnityEngine;

namespace NorroLix.TutorialMaster
{
    [Serializable]
    public abstract class EffectSettings
    {
        public bool IsEnabled;
        public bool CanInteract = true;
        public float Speed = 3.5f;
    }

    [Serializable]
    public class FadeInEffectSettings : EffectSettings
    {
    }

    [Serializable]
    public class ScalePulsingEffectSettings : EffectSettings
    {
        public float HeightRange = 2;
        public float WidthRange = 2;
    }

    [Serializable]
    public class FlyInEffectSettings : EffectSettings
    {
        
        public float FlyDistance = 100f;
        public FlyDirection FlyDirection;

        public FlyInEffectSettings()
        {
           
            // The fly-in kind overrides the base default speed of 3.5 with a much smaller value.
            Speed = 0.05f;
        }
    }

    [Serializable]
    public class FloatEffectSettings : EffectSettings
    {
        public Orientation Direction = Orientation.Vertical;
        public float FloatRange = 20;
        public WaveType FloatPattern;
        public AnimationCurve CustomPattern;

        public FloatEffectSettings()
        {
      

            // The default curve goes from 0 at time 0 up to 1 at time 1 and back to 0 at time 2,
            // with flat tangents. Because both wrap modes loop, sampling past either end repeats
            // that rise and fall.
            CustomPattern = new AnimationCurve(
                new Keyframe(0, 0, 0, 0),
                new Keyframe(1, 1, 0, 0),
                new Keyframe(2, 0, 0, 0))
            {
                postWrapMode = WrapMode.Loop,
                preWrapMode = WrapMode.Loop
            };
        }
    }
}
