/*
 * Declares an empty URLHelper class with only a default constructor.
 */
using UnityEngine;


public class URLHelper
{
    public URLHelper()
    {
    }
}
