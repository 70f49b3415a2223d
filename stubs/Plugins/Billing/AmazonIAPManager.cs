// Stand-in for Prime31's Amazon in-app purchase plug-in: Main adds its manager object on Amazon builds and never
// calls it, so it is an empty MonoBehaviour here.
using UnityEngine;

namespace Prime31
{
	public class AmazonIAPManager : MonoBehaviour
	{
	}
}
