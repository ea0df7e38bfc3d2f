/*
 * Holds a ball type and its pick; JSON names match the property names.
 */
using Newtonsoft.Json;

namespace CalreRo.Model.Azure
{
    public class Ball
    {
        public Ball()
        {

        }

        public string BallType { get; set; }

        public string Pick { get; set; }
    }
}
