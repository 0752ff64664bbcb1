/*
 * Contract for a platform service that shows an ad for a given ad-unit string.
 */
namespace CalraNex
{
    public interface IAdmobInterstitial
    {
        void Show(string adUnit);
    }
}
