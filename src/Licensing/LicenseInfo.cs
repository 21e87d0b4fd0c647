/*
 * Holds a licence or evaluation result as plain public fields and derives display text from them.
 * Trial.Check fills it for evaluations, and Summary chooses among the problem text, the trial
 * countdown, and the edition, holder and expiry line.
 */
using System;
using System.Globalization;

namespace RalteRix.Licensing
{
    public sealed class LicenseInfo
    {
        public string Name;
        public string Company;
        public string Email;
        public string Edition;
        public string MachineId;
        public string KeyId;
        public DateTime Issued;
        public DateTime Expires;
        public bool Valid;
        public string Problem;
        public bool IsTrial;
        public bool TrialAvailable;

        public bool NeverExpires => Expires == DateTime.MaxValue;

        /// <summary>
        /// Counts up to the end of the expiry day. With Expires on the 10th and now at 18:00 on the
        /// 9th, 1.25 days remain, which rounds up to 2.
        /// </summary>
        public int DaysLeft => NeverExpires
            ? int.MaxValue
            : (int)Math.Ceiling((Expires.Date.AddDays(1) - DateTime.Now).TotalDays);

        public string Holder => string.IsNullOrEmpty(Company) ? Name : Name + ", " + Company;

        public string ExpiryText => NeverExpires
            ? "never expires"
            : "valid until " + Expires.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        public string TrialText =>
            DaysLeft.ToString() + (DaysLeft == 1 ? " day" : " days") + " left, ends "
            + Expires.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        public string Summary
        {
            get
            {
                // An invalid result with no Problem set falls back to the no-key message.
                if (!Valid) return Problem ?? Trial.NoKey;
                if (IsTrial) return "Evaluation: " + TrialText;
                return Edition + " licence for " + Holder + ", " + ExpiryText;
            }
        }
    }
}
