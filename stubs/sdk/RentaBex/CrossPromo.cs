// Stand-in of the publisher SDK's cross-promotion plugin (see README.md): the "more games" view has no
// catalog to fetch here, so opening it records the analytics event and logs; plus the catalog's enums.
using TorsaNix.Foundation;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.View
{
    public class CrossPromoView : MonoBehaviour
    {
        public void ShowMoreGamesPopup()
        {
            CoreApplication.Instance.AnalyticsManager.CrosspromotionOpen();
            Debug.Log("More games: no catalog is reachable in this build");
        }
    }
}

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public enum ProductStatus
    {
        ComingSoon,
        Published
    }

    /// <summary>The catalog's filters: no member is read.</summary>
    public class MoreGamesFilters
    {
    }
}
