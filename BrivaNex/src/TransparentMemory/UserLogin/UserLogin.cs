/*
 * Keeps up to 16 users in device memory, each stored as the four-byte value from User that joins a
 * name hash with a login counter. Parsing splits the area into 16 slices and treats a zero value
 * as an empty slot. Writing lays out the users in list order and pads the rest of the area with
 * zeros.
 */
using BrivaNex.Enumerations;
using BrivaNex.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaNex.TransparentMemory.UserLogin
{
    public class UserLogin : TransparentMemoryItem
    {
        private const int MAX_SUPPORTED_USERS = 16;

        public UserLogin(BrivaNex driver) : base(driver)
        { }

        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.UserMemory;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.RecentlyUsedRecordingIds;

        /// <summary>
        /// True at 16 or more users, the number of slices that parsing reads back.
        /// </summary>
        public bool MaximumUsersReached => Users.Count >= MAX_SUPPORTED_USERS;

        public List<User> Users { get; } = new List<User>();

        public User GetUserByUserName(string userName)
        {
            // Compares the name's hash code shifted right by 8 with each stored hash. The first
            // match wins, and null is returned when none matches.
            return Users?.FirstOrDefault(user => user.IsUserNameEqualToHash(userName));
        }

        protected override byte[] GetTransparentMemoryItemData()
        {
            var transparentMemoryItemData = new List<byte>();
            foreach (var user in Users)
            {
                transparentMemoryItemData.AddRange(user.ToBytes());
            }

            // Empty slots are written as zero, so a removed user is cleared on the device too.
            transparentMemoryItemData.AddRange(new byte[(int)Size - transparentMemoryItemData.Count]);
            return transparentMemoryItemData.ToArray();
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            Users.Clear();

            var rawUserMemory = receivedData.Divide(MAX_SUPPORTED_USERS);

            foreach (var userSlice in rawUserMemory)
            {
                var userRaw = BitConverter.ToInt32(userSlice, 0);

                if (userRaw == 0) continue;

                var user = new User(BitConverter.ToInt32(userSlice, 0));
                Users.Add(user);
            }

            return true;
        }
    }
}
