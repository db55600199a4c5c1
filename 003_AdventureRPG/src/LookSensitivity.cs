/*
 * Three look sensitivity levels, listed from High down to Low.
 */
namespace AdventureRPG
{
    public enum LookSensitivity
    {
        High,
        Medium,
        Low
    };
}
