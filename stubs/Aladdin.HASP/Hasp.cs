// Stand-in for the Sentinel HASP licensing API (a hardware key and its licence manager), which no
// registry serves. It stands for a licence server and always refuses: no key is ever logged in.
namespace Aladdin.HASP {
    public class HaspFeature {
        public HaspFeature(int feature) {
        }
    }

    public class Hasp {
        public Hasp(HaspFeature feature) {
        }

        public void Login(string vendorCode, string scope) {
        }

        public bool IsLoggedIn() {
            return false;
        }
    }
}
