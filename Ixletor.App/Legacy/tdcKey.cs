/*
 * Declares one integer constant and four short string constants, grouped in a single class for
 * shared use.
 */
namespace Ixletor.App.Legacy
{
    public class tdcKey
    {
        public const int Ident = 2;
        public const string BPerson = "ba";
        public const string Start = "<<";
        public const string Auf = "((";
        public const string Zu = "))";
    }
}
