/*
 * Declares storage calls; SaveFile accepts either a URI string or raw bytes, and both overloads
 * return a bool.
 */
using System;

namespace Zennelix.Interface
{
  public interface IFileManager
  {
    bool SaveFile(string uri, string filename);
    bool SaveFile(Byte[] bytes, string filename);
    void SaveFileText(string filename, string text);
    string SaveImage(string FolderName, string fileName, Byte[] imageBytes);
    byte[] getByteImage(string path);
  }
}
