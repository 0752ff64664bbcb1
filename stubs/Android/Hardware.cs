// Stand-in for Mono.Android's Android.Hardware namespace. Page1 has `using Android.Hardware;` and
// calls nothing in it; a using directive compiles only against a namespace that holds a type, so
// this empty placeholder is all there is here.
namespace Android.Hardware
{
    internal class Placeholder { }
}
