using System;
using ValroBex.Core;
using ValroBex.Foundation.Extensions;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public struct ARPlane : IDebuggable, IEquatable<ARPlane>
    {
        public string Identifier;

        /// <summary>
        /// The center of the plane in local AR session space
        /// </summary>
        public Vector3 Center;
        
        /// <summary>
        /// The width and height of the plane
        /// </summary>
        public Vector3 Extents;

        /// <summary>
        /// The Unity world space rotation of the plane compared to the AR session space
        /// </summary>
        public Quaternion Rotation;

        /// <summary>
        /// The world space normal of this plane.
        /// </summary>
        public Vector3 Normal => Rotation * Vector3.up;

        /// <summary>
        /// The planes width
        /// </summary>
        public float Width
        {
            get => Extents.x;
            set => Extents.x = value;
        }

        /// <summary>
        /// The planes height
        /// </summary>
        public float Height
        {
            get => Extents.y;
            set => Extents.y = value;
        }

        /// <summary>
        /// More specific geometry which is not always available
        /// </summary>
        public PlaneGeometry PlaneGeometry;

        #region Debug

        public override string ToString()
        {
            return ToString(0, true);
        }

        public string ToString(int identetionLevel, bool newLineBetweenLines)
        {
            string identation = "   ".Multiply(identetionLevel);
            string increasedIdentation = identation + " ".Multiply(3);
            
            return $"{identation}{GetType().Name}\n" +
                   $"{increasedIdentation}* Identifier: {Identifier}\n" +
                   $"{increasedIdentation}* Center: {Center}\n" +
                   $"{increasedIdentation}* Extends: {Extents}\n" +
                   $"{increasedIdentation}* Rotation: {Rotation}\n" +
                   $"{increasedIdentation}* Normal: {Normal}\n" +
                   $"{increasedIdentation}* Width: {Width}\n" +
                   $"{increasedIdentation}* Height: {Height}\n" +
                   $"{increasedIdentation}* Plane Geometry: {PlaneGeometry}";
        }

        #endregion

        #region Equality check

        /// <summary>
        /// Avoids additional GC from the standard ValueType implementation.
        /// Note: If more fields are added to the struct, this method must be updated.
        /// </summary>
        public bool Equals(ARPlane other)
        {
            return string.Equals(Identifier, other.Identifier) && Center.Equals(other.Center) &&
                   Extents.Equals(other.Extents) && Rotation.Equals(other.Rotation);
        }

        public static bool operator ==(ARPlane plane1, ARPlane plane2)
        {
            return plane1.Equals(plane2);
        }

        public static bool operator !=(ARPlane plane1, ARPlane plane2)
        {
            return !plane1.Equals(plane2);
        }

        #endregion
    }
}
