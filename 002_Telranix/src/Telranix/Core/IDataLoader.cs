/*
 * Contract with a single Load method that accepts any object.
 */
namespace Telranix.Core
{
    public interface IDataLoader
    {
        void Load(object o);
    }
}
