namespace PlayerAnim
{
    /// <summary>
    /// The fighter's animation, one frame on each Next. Index of each sprite in
    /// PlayerController.allFrames:
    /// 0 idle;
    /// 1, 2, 3 right punch, the right glove reaching further forward;
    /// 4, 5, 6 left punch, the same with the left glove;
    /// 7, 8 hit, the head going back.
    /// </summary>
    public class TransitionManager
    {
        // Forward offsets of the head and glove colliders in each frame, by index.
        private static readonly float[] headXOffsets = { 0, 0, 0, 0, 0, 0, 0, -0.15f, -0.3f };
        private static readonly float[] rightGloveXOffsets = { 0, 0.3f, 0.6f, 0.9f, 0, 0, 0, 0, 0 };
        private static readonly float[] leftGloveXOffsets = { 0, 0, 0, 0, 0.3f, 0.6f, 0.9f, 0, 0 };

        // Each animation reaches out to its middle frame and comes back the same way.
        private static readonly int[] idle = { 0 };
        private static readonly int[] rightPunch = { 1, 2, 3, 2, 1 };
        private static readonly int[] leftPunch = { 4, 5, 6, 5, 4 };
        private static readonly int[] hit = { 7, 8, 7 };

        private int[] animation = idle;
        private int step;

        public void Init()
        {
            animation = idle;
            step = 0;
        }

        /// <summary>
        /// A hit starts the hit animation whatever runs. A punch that has met something (block)
        /// while reaching jumps to the frame before it on the way back. From idle a punch starts;
        /// any other animation moves one frame on and ends in idle.
        /// </summary>
        public void Next(bool rightPunch, bool leftPunch, bool hit, bool block)
        {
            if (hit)
            {
                animation = TransitionManager.hit;
                step = 0;
            }
            else if (animation == idle)
            {
                animation = rightPunch ? TransitionManager.rightPunch : leftPunch ? TransitionManager.leftPunch : idle;
            }
            else
            {
                step = block && (IsRightPunch() || IsLeftPunch()) && step < animation.Length / 2 ? animation.Length - step : step + 1;
                if (step >= animation.Length) Init();
            }
        }

        public int GetFrame()
        {
            return animation[step];
        }

        public float GetHeadXOffset()
        {
            return headXOffsets[GetFrame()];
        }

        public float GetRightGloveXOffset()
        {
            return rightGloveXOffsets[GetFrame()];
        }

        public float GetLeftGloveXOffset()
        {
            return leftGloveXOffsets[GetFrame()];
        }

        public bool IsRightPunch()
        {
            return animation == rightPunch;
        }

        public bool IsLeftPunch()
        {
            return animation == leftPunch;
        }
    }
}
