/*
 * Declares one call that returns a System.Drawing.Size for raw image bytes.
 */
using Xamarin.Forms;

namespace Zennelix.Interface
{
  public interface IImageManager
  {
    System.Drawing.Size GetDimensionsFrom(byte[] bytes);
  }
}
