using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using RalteRix.Licensing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalteRix.Tests
{
    /// <summary>
    /// The licence and the trial as a user meets them. Each test starts from a machine with no
    /// trial store and no key file; only StartTrial plants a trial.
    /// </summary>
    public class LicensingTests : IDisposable
    {
        static readonly string LocalData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        static readonly string CommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public LicensingTests() { Clean(); }
        public void Dispose() { Clean(); }

        static void Clean()
        {
            foreach (var hive in new[] { RegistryHive.CurrentUser, RegistryHive.LocalMachine })
                using (var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                    root.DeleteSubKeyTree(@"Software\valbevia", false);
            foreach (var dir in new[] { Path.Combine(LocalData, "RalteRix"), Path.Combine(CommonData, "RalteRix") })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void CleanMachineHasNoLicenceAndOffersTheTrial()
        {
            LicenseInfo info = Licensing.Licensing.Load();

            Assert.False(info.Valid);
            Assert.True(info.TrialAvailable);
            Assert.False(Licensing.Licensing.IsLicensed);
            Assert.Equal("No licence key entered.", info.Summary);
        }

        [Fact]
        public void StartTrialLicensesForFifteenDaysAndSurvivesAReload()
        {
            LicenseInfo started = Licensing.Licensing.StartTrial();

            Assert.True(started.Valid);
            Assert.True(started.IsTrial);
            Assert.Equal(DateTime.Today.AddDays(14), started.Expires);
            Assert.Equal(15, started.DaysLeft);
            LicenseInfo reloaded = Licensing.Licensing.Load();
            Assert.True(reloaded.Valid);
            Assert.Equal(started.Expires, reloaded.Expires);
        }

        [Fact]
        public void GarbledTrialStoreLocksTheTrial()
        {
            string store = Path.Combine(CommonData, "RalteRix", "trial.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(store));
            File.WriteAllText(store, "not a sealed trial");

            LicenseInfo loaded = Licensing.Licensing.Load();
            Assert.False(loaded.Valid);
            Assert.False(loaded.TrialAvailable);
            Assert.Contains("trial data on this machine was changed", loaded.Problem);

            Assert.False(Licensing.Licensing.StartTrial().Valid);
            Assert.False(Licensing.Licensing.IsLicensed);
        }

        [Fact]
        public void TrialStartedAndThenGarbledStaysLocked()
        {
            Licensing.Licensing.StartTrial();
            File.WriteAllText(Path.Combine(LocalData, "RalteRix", "Licence", "state.dat"), "junk");

            LicenseInfo info = Licensing.Licensing.Load();

            Assert.False(info.Valid);
            Assert.Contains("evaluation expired", info.Problem);
        }

        [Fact]
        public void KeyNotSignedWithTheVendorKeyIsRefusedWithItsReason()
        {
            string key;
            using (var rsa = new RSACryptoServiceProvider(2048))
                key = Licensing.Licensing.Issue(new LicenseInfo { Name = "Someone", Edition = "Pro",
                    Issued = DateTime.Today, Expires = DateTime.MaxValue }, rsa.ToXmlString(true));

            LicenseInfo info = Licensing.Licensing.Activate(key);

            Assert.False(info.Valid);
            Assert.Equal("The licence verification key is missing.", info.Problem);
            Assert.False(Licensing.Licensing.HasAnyKeyFile);
            Assert.False(Licensing.Licensing.IsLicensed);
        }

        [Fact]
        public void VerifyRefusesForeignSignatureOtherProductAndBadFormat()
        {
            string vendorPublic, key, otherProduct;
            using (var vendor = new RSACryptoServiceProvider(2048))
            using (var other = new RSACryptoServiceProvider(2048))
            {
                vendorPublic = vendor.ToXmlString(false);
                key = Licensing.Licensing.Issue(new LicenseInfo { Name = "A", Issued = DateTime.Today, Expires = DateTime.MaxValue }, other.ToXmlString(true));
                // A key for another product, signed with the right key: the payload's p field differs.
                string payload = "p=Other\nk=1\nn=A\nc=\ne=\ned=\ni=2026-01-01\nx=never\nm=";
                byte[] data = System.Text.Encoding.UTF8.GetBytes(payload);
                otherProduct = Convert.ToBase64String(data) + "." + Convert.ToBase64String(vendor.SignData(data, CryptoConfig.MapNameToOID("SHA256")));
            }

            Assert.Equal("The licence key signature is not valid.", Licensing.Licensing.Verify(key, vendorPublic).Problem);
            Assert.Equal("The licence key is for a different product.", Licensing.Licensing.Verify(otherProduct, vendorPublic).Problem);
            Assert.Equal("The licence key is not in a valid format.", Licensing.Licensing.Verify("no-dot-here", vendorPublic).Problem);
            Assert.Equal("The licence key is not in a valid format.", Licensing.Licensing.Verify("!!.!!", vendorPublic).Problem);
        }
    }
}
