/*
 * Plain classes forming a nested tree: Root holds ResourceSet items, each holding Resource items
 * with a Point, an Address that may hold an Intersection, and a list of GeocodePoint. Member names
 * use lower camel case, and __type keeps its two leading underscores, so code that binds by exact
 * name must see them spelled this way. MapsBing itself holds no state.
 */
using System.Collections.Generic;

namespace SocketAsyncServer.dormelia
{
    public class MapsBing
    {
        /// <summary>
        /// Empty constructor; the class has no members to set.
        /// </summary>
        public MapsBing()
        {
        }
    }

    public class Point
    {
        public string type { get; set; }
        /// <summary>
        /// A List&lt;double&gt; with no length or order enforced here; null until assigned.
        /// </summary>
        public List<double> coordinates { get; set; }
    }

    public class Intersection
    {
        public string baseStreet { get; set; }
        public string secondaryStreet1 { get; set; }
        public string intersectionType { get; set; }
        public string displayName { get; set; }
    }

    public class Address
    {
        public string addressLine { get; set; }
        public string adminDistrict { get; set; }
        public string countryRegion { get; set; }
        public string formattedAddress { get; set; }
        public Intersection intersection { get; set; }
        public string locality { get; set; }
        public string postalCode { get; set; }
    }

    public class GeocodePoint
    {
        public string type { get; set; }
        public List<double> coordinates { get; set; }
        public string calculationMethod { get; set; }
        public List<string> usageTypes { get; set; }
    }

    public class Resource
    {
        public string __type { get; set; }
        /// <summary>
        /// bbox is likewise an unchecked List&lt;double&gt; that stays null until set.
        /// </summary>
        public List<double> bbox { get; set; }
        public string name { get; set; }
        public Point point { get; set; }
        public Address address { get; set; }
        public string confidence { get; set; }
        public string entityType { get; set; }
        public List<GeocodePoint> geocodePoints { get; set; }
        public List<string> matchCodes { get; set; }
    }

    public class ResourceSet
    {
        /// <summary>
        /// estimatedTotal is a separate int; nothing keeps it equal to resources.Count.
        /// </summary>
        public int estimatedTotal { get; set; }
        public List<Resource> resources { get; set; }
    }

    public class Root
    {
        public string authenticationResultCode { get; set; }
        public string brandLogoUri { get; set; }
        public string copyright { get; set; }
        public List<ResourceSet> resourceSets { get; set; }
        /// <summary>
        /// statusCode is a plain int and reads 0 if never assigned.
        /// </summary>
        public int statusCode { get; set; }
        public string statusDescription { get; set; }
        public string traceId { get; set; }
    }
}
