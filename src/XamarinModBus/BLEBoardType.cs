/*
 * Lists three board kinds, Full plus two Lite variants, valued 0 to 2 by default.
 */
namespace Zennelix.XamarinModBus
{
    public enum BLEBoardType
    {
        Full,
        LiteUBlox,
        LiteTelit
    }
}
