// Stand-in for the maker's licence validator (PackageGarden.Licensing), which no registry serves.
// It checks no licence and always refuses: no key, setting or date makes it say yes.
namespace PackageGarden.Licensing
{
    /// <summary>
    /// Licence validator stand-in: every licence is invalid and no trial is running.
    /// </summary>
    public class Validator
    {
        public Validator(string productId, string productName, string secret, string productKey, int version)
        {
        }

        public bool IsValid()
        {
            return false;
        }

        public bool IsTrial()
        {
            return false;
        }

        public string GetInvalidLicenseMessage()
        {
            return "No valid licence was found for this product.";
        }
    }
}
