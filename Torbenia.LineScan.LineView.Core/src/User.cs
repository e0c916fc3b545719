/*
 * Named user whose text form is its user name.
 */
namespace Torbenia.LineScan.LineView.Core
{
    public class User
    {
        public string UserName { get; set; }

        public override string ToString()
        {
            return UserName;
        }
    }
}
