// Replacement of Xamarin.Essentials Vibration: there is no motor here, so it prints what it would do.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate(double duration) => Console.WriteLine($"[vibrate] {duration} ms");
    }
}
