/*
 * Name and value pair of strings for a single parameter.
 */
namespace Zennelix.Models
{
    public class lavaggioAsciuga
    {
        public lavaggioAsciuga() { }

        public string nomeParametro{ get; set; }

        public string valoreParametro { get; set; }

    }
}
