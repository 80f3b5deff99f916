// Stand-in for the PathologicalGames pooling asset: the game's code imports its namespace and uses
// none of its types.
namespace PathologicalGames { class Namespace { } }
