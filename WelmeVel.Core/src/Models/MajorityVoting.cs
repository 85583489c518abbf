namespace WelmeVel.Core.Models
{
    /// <summary>
    /// Majority voting over the last PoolSize decisions: a motion needs more than half of them.
    /// The setting n stands for a pool of 2n + 1 decisions.
    /// </summary>
    public class MajorityVoting
    {
        public byte Setting { get; set; }

        public byte PoolSize => (byte)(2 * Setting + 1);

        public byte MinimumOccurences => (byte)(PoolSize / 2 + 1);

        public static MajorityVoting FromPoolSize(byte poolSize)
        {
            return new MajorityVoting { Setting = (byte)((poolSize - 1) / 2) };
        }
    }
}
