/*
 * An empty Forms view with no content of its own; Page1 inserts it at the top of the header.
 */
using Xamarin.Forms;

namespace CalraNex
{
    public class MyBanner : View
    {
        public MyBanner() { }
    }

}
