/*
 * Marks a field, at most once and without inheritance, with a ResourceImageType and a resource
 * name; the constructor fixes both and exposes them read-only.
 */
using System;

namespace Firestreamer.MmcSnapIn
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class ResourceImageTypeAttribute : Attribute
    {
        private ResourceImageType _ResourceImageType;
        private string _ResourceName;

        public ResourceImageType ResourceImageType {get {return this._ResourceImageType;}}
        public string ResourceName {get {return this._ResourceName;}}

        public ResourceImageTypeAttribute(ResourceImageType resourceImageType, string resourceName)
        {
            this._ResourceImageType = resourceImageType;
            this._ResourceName = resourceName;
        }
    }
}
