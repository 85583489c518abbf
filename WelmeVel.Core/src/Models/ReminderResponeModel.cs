namespace WelmeVel.Core.Models
{
    /// <summary>
    /// An entry of the reminder metadata: where its HTML is.
    /// </summary>
    public class ReminderResponeModel
    {
        public string Uri { get; set; }
    }
}
