/*
 * Lists four pickup kinds, numbered implicitly from zero in declared order.
 */
namespace AdventureRPG
{
    public enum PickUpType
    {
        doubleClip,
        doubleSack,
        extraTime,
        doubleXP
    };
}
