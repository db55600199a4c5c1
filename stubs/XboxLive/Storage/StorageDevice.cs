// Stands in for an Xbox storage device (hard drive or memory unit). The game declares a field of
// this type but never asks for a device, so there is nothing to open.
namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
    }
}
