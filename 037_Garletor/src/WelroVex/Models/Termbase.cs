/*
 * Holds a termbase's ID, name and description, with no explicit JSON names.
 */
using Newtonsoft.Json;

namespace WelroVex.Models
{
    public class Termbase
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
