/*
 * Declares an empty public SearchResult class with only a parameterless constructor.
 */
namespace SpeedBall.Model
{
    public class SearchResult
    {
        public SearchResult() { }
    }
}
