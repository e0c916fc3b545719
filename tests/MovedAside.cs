using System;
using System.IO;

namespace LineView.Tests
{
    /// <summary>
    /// Moves an existing folder aside (to "folder.saved-by-tests"); Dispose deletes what the test made there
    /// (from the highest of its folders that did not exist) and puts the saved one back.
    /// </summary>
    public class MovedAside : IDisposable
    {
        private readonly string _folder;
        private readonly string _made;

        public MovedAside(string folder)
        {
            _folder = _made = folder;
            for (string dir = Path.GetDirectoryName(folder); !Directory.Exists(dir); dir = Path.GetDirectoryName(dir))
            {
                _made = dir;
            }
            if (Directory.Exists(folder))
            {
                Directory.Move(folder, folder + ".saved-by-tests");
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(_made))
            {
                Directory.Delete(_made, true);
            }
            if (Directory.Exists(_folder + ".saved-by-tests"))
            {
                Directory.Move(_folder + ".saved-by-tests", _folder);
            }
        }
    }
}
