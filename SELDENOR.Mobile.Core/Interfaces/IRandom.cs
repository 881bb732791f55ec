/*
 * Declares one Next call that returns an int between a minimum and a maximum bound.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IRandom
    {
        int Next(int minValue, int maxValue);
    }
}
