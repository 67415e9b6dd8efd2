// Stand-in for the maker's framework under its other namespace: Hcg.HcgController and Hcg.Tracker are
// the same objects as Albeza.AlbezaController and Albeza.Tracker (their Instance is the same one).
namespace Hcg
{
	public class HcgController : Albeza.AlbezaController
	{
	}

	public class Tracker : Albeza.Tracker
	{
	}
}
