/*
 * Holds the URL of one image, set at construction.
 */
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain
{
public class ImageDesc
{
    public string ImageURL;
    public ImageDesc( string imageURL)
    {
        ImageURL = imageURL;
    }
}
}
