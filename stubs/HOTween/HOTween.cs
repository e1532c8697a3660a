// Stand-in for the HOTween tweening package: the scripts import its namespace and call nothing in it.
namespace Holoville.HOTween
{
	public static class HOTween { }
}
