// Stands for UMA.UMADnaHumanoid of the UMA avatar builder: the humanoid DNA, 46 proportions (0..1, 0.5 by default) in
// UMA's order, by name or by index.
namespace UMA
{
    public class UMADnaHumanoid : UMADnaBase
    {
        public float height = 0.5f;
        public float headSize = 0.5f;
        public float headWidth = 0.5f;
        public float neckThickness = 0.5f;
        public float armLength = 0.5f;
        public float forearmLength = 0.5f;
        public float armWidth = 0.5f;
        public float forearmWidth = 0.5f;
        public float handsSize = 0.5f;
        public float feetSize = 0.5f;
        public float legSeparation = 0.5f;
        public float upperMuscle = 0.5f;
        public float lowerMuscle = 0.5f;
        public float upperWeight = 0.5f;
        public float lowerWeight = 0.5f;
        public float legsSize = 0.5f;
        public float belly = 0.5f;
        public float waist = 0.5f;
        public float gluteusSize = 0.5f;
        public float earsSize = 0.5f;
        public float earsPosition = 0.5f;
        public float earsRotation = 0.5f;
        public float noseSize = 0.5f;
        public float noseCurve = 0.5f;
        public float noseWidth = 0.5f;
        public float noseInclination = 0.5f;
        public float nosePosition = 0.5f;
        public float nosePronounced = 0.5f;
        public float noseFlatten = 0.5f;
        public float chinSize = 0.5f;
        public float chinPronounced = 0.5f;
        public float chinPosition = 0.5f;
        public float mandibleSize = 0.5f;
        public float jawsSize = 0.5f;
        public float jawsPosition = 0.5f;
        public float cheekSize = 0.5f;
        public float cheekPosition = 0.5f;
        public float lowCheekPronounced = 0.5f;
        public float lowCheekPosition = 0.5f;
        public float foreheadSize = 0.5f;
        public float foreheadPosition = 0.5f;
        public float lipsSize = 0.5f;
        public float mouthSize = 0.5f;
        public float eyeRotation = 0.5f;
        public float eyeSize = 0.5f;
        public float breastSize = 0.5f;

        /// <summary>
        /// In UMA, Count, GetValue and SetValue override members of its DNA base classes, and the
        /// class also offers Values and Names arrays. Here they are plain members, and neither
        /// array exists.
        /// </summary>
        public int Count { get { return 46; } }

        public float GetValue(int index)
        {
            switch (index)
            {
                case 0: return height;
                case 1: return headSize;
                case 2: return headWidth;
                case 3: return neckThickness;
                case 4: return armLength;
                case 5: return forearmLength;
                case 6: return armWidth;
                case 7: return forearmWidth;
                case 8: return handsSize;
                case 9: return feetSize;
                case 10: return legSeparation;
                case 11: return upperMuscle;
                case 12: return lowerMuscle;
                case 13: return upperWeight;
                case 14: return lowerWeight;
                case 15: return legsSize;
                case 16: return belly;
                case 17: return waist;
                case 18: return gluteusSize;
                case 19: return earsSize;
                case 20: return earsPosition;
                case 21: return earsRotation;
                case 22: return noseSize;
                case 23: return noseCurve;
                case 24: return noseWidth;
                case 25: return noseInclination;
                case 26: return nosePosition;
                case 27: return nosePronounced;
                case 28: return noseFlatten;
                case 29: return chinSize;
                case 30: return chinPronounced;
                case 31: return chinPosition;
                case 32: return mandibleSize;
                case 33: return jawsSize;
                case 34: return jawsPosition;
                case 35: return cheekSize;
                case 36: return cheekPosition;
                case 37: return lowCheekPronounced;
                case 38: return lowCheekPosition;
                case 39: return foreheadSize;
                case 40: return foreheadPosition;
                case 41: return lipsSize;
                case 42: return mouthSize;
                case 43: return eyeRotation;
                case 44: return eyeSize;
                case 45: return breastSize;
                default: throw new System.ArgumentOutOfRangeException("index");
            }
        }

        public void SetValue(int index, float value)
        {
            switch (index)
            {
                case 0: height = value; break;
                case 1: headSize = value; break;
                case 2: headWidth = value; break;
                case 3: neckThickness = value; break;
                case 4: armLength = value; break;
                case 5: forearmLength = value; break;
                case 6: armWidth = value; break;
                case 7: forearmWidth = value; break;
                case 8: handsSize = value; break;
                case 9: feetSize = value; break;
                case 10: legSeparation = value; break;
                case 11: upperMuscle = value; break;
                case 12: lowerMuscle = value; break;
                case 13: upperWeight = value; break;
                case 14: lowerWeight = value; break;
                case 15: legsSize = value; break;
                case 16: belly = value; break;
                case 17: waist = value; break;
                case 18: gluteusSize = value; break;
                case 19: earsSize = value; break;
                case 20: earsPosition = value; break;
                case 21: earsRotation = value; break;
                case 22: noseSize = value; break;
                case 23: noseCurve = value; break;
                case 24: noseWidth = value; break;
                case 25: noseInclination = value; break;
                case 26: nosePosition = value; break;
                case 27: nosePronounced = value; break;
                case 28: noseFlatten = value; break;
                case 29: chinSize = value; break;
                case 30: chinPronounced = value; break;
                case 31: chinPosition = value; break;
                case 32: mandibleSize = value; break;
                case 33: jawsSize = value; break;
                case 34: jawsPosition = value; break;
                case 35: cheekSize = value; break;
                case 36: cheekPosition = value; break;
                case 37: lowCheekPronounced = value; break;
                case 38: lowCheekPosition = value; break;
                case 39: foreheadSize = value; break;
                case 40: foreheadPosition = value; break;
                case 41: lipsSize = value; break;
                case 42: mouthSize = value; break;
                case 43: eyeRotation = value; break;
                case 44: eyeSize = value; break;
                case 45: breastSize = value; break;
                default: throw new System.ArgumentOutOfRangeException("index");
            }
        }
    }
}
