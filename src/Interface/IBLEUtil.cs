/*
 * Declares a single parameterless reset operation for implementations to provide.
 */
namespace Zennelix.Interface
{
    public interface IBLEUtil
    {
        void reset();
    }
}
