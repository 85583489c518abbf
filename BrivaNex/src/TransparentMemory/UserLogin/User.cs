using System;

namespace BrivaNex.TransparentMemory.UserLogin
{
    /// <summary>
    /// A user is stored in one 32-bit word: the upper 24 bits come from the name hash and the
    /// lowest 8 bits are the login attempt counter.
    /// </summary>
    public class User
    {
        private const int MAX_LOGIN_ATTEMPTS = 5;
        private int userHashAndCounter;

        /// <summary>
        /// Creates a user object using a user name.
        /// Is used to add a new user to the transparent memory.
        /// </summary>
        /// <param name="userName"></param>
        public User(string userName)
        {
            // The hash setter keeps only the upper 24 bits, so the counter byte survives and is
            // set just after.
            NameAsHash = userName.GetHashCode();
            LoginAttemts = 1;
        }

        /// <summary>
        /// Creates a user object using a transparent memory value.
        /// Is used for a user already existing in transparent memory.
        /// </summary>
        /// <param name="transparentMemData"></param> Transparent memory entry value for a user
        public User(int transparentMemData)
        {
            userHashAndCounter = transparentMemData;
        }

        /// <summary>
        /// With the limit at 5, attempts 0 to 4 count as allowed.
        /// </summary>
        public bool HasNotExceededMaxLoginAttempts => LoginAttemts < MAX_LOGIN_ATTEMPTS;

        public int LoginAttemts
        {
            // This reads byte 0 of the little-endian word. Example: a stored value of 0x12345603
            // gives 3 attempts.
            get => userHashAndCounter & 0xFF;  // lower 8 bits
            set
            {
                try
                {
                    var tmpBytes = BitConverter.GetBytes(userHashAndCounter);
                    // Only the low 8 bits of the value are kept, so 256 attempts would wrap to 0.
                    tmpBytes[0] = (byte) (value & 0xFF);  // lower 8 bits
                    userHashAndCounter = BitConverter.ToInt32(tmpBytes, 0);
                }
                catch (IndexOutOfRangeException)
                {
                }
            }
        }

        public int NameAsHash
        {
            // This is an arithmetic shift, so a negative hash keeps its sign. It matches
            // Shift32BitTo24Bit in the comparison below.
            get => userHashAndCounter >> 8;  // shifting to right / remove lowest / removing counter
            set => userHashAndCounter = (userHashAndCounter & 0xFF) | (int) (value & 0xFFFFFF00);
        }

        public override string ToString()
        {
            return $"{userHashAndCounter:x8}";
        }

        public bool IsUserNameEqualToHash(string userName)
        {
            // string.GetHashCode is not guaranteed to be stable across runtimes or processes, so
            // stored hashes only match names hashed the same way.
            return NameAsHash.Equals(Shift32BitTo24Bit(userName.GetHashCode()));
        }

        public byte[] ToBytes()
        {
            return BitConverter.GetBytes(userHashAndCounter);
        }

        // usually hash only 24 bits large (+8bit counter)
        private int Shift32BitTo24Bit(int val32)
        {
            return val32 >> 8;
        }
    }
}
