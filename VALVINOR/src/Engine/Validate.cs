/*
 * Checks licenses with the QLicense handler against the certificates from
 * Certificate.GetCertificate. One accepted license file is kept under the local application data
 * folder, and static events are raised when it is added or deleted. ValidateLicenseByPath and
 * TryDeleteLicense read and change that stored file, while ValidateLicense checks a license string
 * without touching it. The ValidateLicense class exposes the path check through IValidateLicense.
 */
using System.IO;
using VALVINOR.Properties;
using QLicense;


namespace VALVINOR.Engine;

public static class Validate
{
    /// <summary>
    /// Both events are raised with a null sender and empty arguments, because they come from static
    /// methods.
    /// </summary>
    public static event EventHandler LicenseAdded;
    public static event EventHandler LicenseDeleted;

    static void OnLicenseAdded()
    {
        LicenseAdded?.Invoke(null, EventArgs.Empty);
    }
    static void OnLicenseDeleted()
    {
        LicenseDeleted?.Invoke(null, EventArgs.Empty);
    }

    public static LicenseInfo ValidateLicenseByPath(string pathLic = null)
    {

        LicenseInfo licenseInfo = new LicenseInfo();
        var b = Certificate.GetCertificate();

        if (b.Count() == 0)
        {
            licenseInfo.Status = LicenseStatus.X509CertificateNotFound;
            licenseInfo.ValidationMsg = LocalizedStrings.ErrorMessage_CertificateInvalid;
            return licenseInfo;
        }

        var savePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO");
        var saveFile = Path.Combine(savePath, "license.lic");

        // File.Exists is false for a null or missing path, so the stored copy is checked instead.
        // A supplied file that parses but is not Valid is neither copied nor followed by a check
        // of the stored copy.
        if (File.Exists(pathLic))
        {
            licenseInfo = LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), File.ReadAllText(pathLic), b, true);
            if (licenseInfo.Status == LicenseStatus.Valid)
            {
                if (!Directory.Exists(savePath)) Directory.CreateDirectory(savePath);
                // The copy overwrites any earlier stored license, so the last valid file supplied
                // is the one kept.
                File.Copy(pathLic, saveFile, true);
                OnLicenseAdded();
            }

        }
        else if (File.Exists(saveFile))
        {
            licenseInfo = LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), File.ReadAllText(saveFile), b, true);
        }
        else
        {
            licenseInfo.ValidationMsg = LocalizedStrings.ErrorMessage_LicenseInvalid;
            licenseInfo.Status = LicenseStatus.Invalid;
        }

        return licenseInfo;


    }


    public static LicenseInfo ValidateLicense(string lic)
    {
        LicenseInfo licenseInfo = new LicenseInfo();
        var b = Certificate.GetCertificate();

        if (b.Count() == 0)
        {
            licenseInfo.Status = LicenseStatus.X509CertificateNotFound;
            licenseInfo.ValidationMsg = LocalizedStrings.ErrorMessage_CertificateInvalid;
            return licenseInfo;
        }

        // The string is parsed as a different license type from the file-based check, and nothing
        // is saved and no event is raised.
        licenseInfo = LicenseHandler.ParseLicenseFromBASE64String(typeof(CompetetiveRobotLicense), lic, b, false);

        return licenseInfo;


    }

    /// <summary>
    /// Returns false with a fixed message when no stored file exists, and false with the
    /// exception's message if the path lookup or the delete throws.
    /// </summary>
    public static bool TryDeleteLicense(out string errorString)
    {
        errorString = "";
        try
        {

            var saveFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "license.lic");

            if (File.Exists(saveFile))
            {
                File.Delete(saveFile);
                OnLicenseDeleted();
                return true;
            }
            else
            {
                errorString = "License file doesn't exist!";
                return false;
            }

        }
        catch (Exception ex)
        {
            errorString = ex.Message;
            return false;
        }



    }
}

public class ValidateLicense : IValidateLicense
{


    public QLicense.LicenseInfo ValidateLicenseByPath(string pathLic = null)
    {
        return Validate.ValidateLicenseByPath(pathLic);
    }
}
