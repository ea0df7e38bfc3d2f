/*
 * Plain data holder with settable string properties pairing a game's id and name with a state
 * name.
 */
namespace CalreRo.Model
{
    public class FlattenedGame
    {
        public FlattenedGame()
        {
        }

        public string GameId { get; set; }

        public string GameName { get; set; }

        public string StateName { get; set; }
    }
}
