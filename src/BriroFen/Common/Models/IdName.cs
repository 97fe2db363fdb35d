/*
 * String-keyed form of IdName<T,K>, with both id and name as strings.
 */
namespace BriroFen.Common.Models
{
    public class IdName : IdName<string, string>
    {
        public IdName()
        {
        }

        public IdName(string id, string name) : base(id, name)
        {
        }
    }
}
