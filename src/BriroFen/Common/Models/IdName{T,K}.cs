/*
 * Generic pair of an identifier and a name; the parameterless constructor leaves both at their
 * type defaults.
 */
namespace BriroFen.Common.Models
{
    public class IdName<T, K>
    {
        public IdName()
        {
        }

        public IdName(T id, K name)
        {
            this.Id = id;
            this.Name = name;
        }

        public T Id { get; set; }

        public K Name { get; set; }
    }
}
