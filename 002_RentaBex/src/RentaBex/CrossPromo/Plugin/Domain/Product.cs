/*
 * Product catalog data. GroupProduct gathers products under a set of filters. Product holds one
 * game's listing with its tile, media lists, awards and status string. GetStatus turns the status
 * string into a ProductStatus value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class GroupProduct
    {
        public List<Product> products;

	    public MoreGamesFilters Filters;

        public GroupProduct()
        {
            // Starts empty, so callers can add products without a null check.
            products = new List<Product>();
        }
    }

    [System.Serializable]
    public class Product
    {
        public int id;

        public string name;

        public string description;

        public string icon_url;

        public string banner_url;

        public Tile tile;

        public List<string> images;

        public List<string> videos;

        public List<Award> awards;

        public string status;

		/// <summary>
		/// Defaults to an empty string rather than null.
		/// </summary>
		public string shop_digital_url = string.Empty;

		public string shop_physical_url = string.Empty;

        public Product()
        {
            images = new List<string>();
            videos = new List<string>();
            awards = new List<Award>();
        }

        public ProductStatus GetStatus()
        {
            // The comparison is case-sensitive, so "Soon" counts as unknown.
            if (status == "soon")
            {
                return ProductStatus.ComingSoon;
            }
            else if (status == "published")
            {
                return ProductStatus.Published;
            }
            // Any other value, null included, logs a warning and falls back to Published.
            Debug.LogWarningFormat("Product status : {0} unknown for {1}", status, name);
            return ProductStatus.Published;
        }
    }

    [System.Serializable]
    public class Tile
    {
        public string image_url;

        public int width;

        public int height;
    }
}
