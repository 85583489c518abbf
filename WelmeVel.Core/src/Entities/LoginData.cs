using MELTAZA.LANLEBEX.Security;
using SQLite;

namespace WelmeVel.Core.Entities
{
    /// <summary>
    /// A clinician stored on this phone: name, salted password hash and the mode the unlock PIN gave.
    /// </summary>
    public class LoginData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public UnlockPinResult Priority { get; set; }
    }
}
