/*
 * Mesh-style description of a detected plane as lists of vertices, texture coordinates and
 * triangle indices. Its ToString reports only the size of each list; a null list leaves its value
 * blank instead of throwing.
 */
using System;
using ValroBex.Core;
using ValroBex.Foundation.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public struct PlaneGeometry : IDebuggable
    {
        public List<Vector3> Vertices;

        /// <summary>
        /// The ARCore session fills only Vertices, so this list and TriangleIndices are null for
        /// its planes.
        /// </summary>
        public List<Vector2> TextureCoordinates;

        public List<int> TriangleIndices;

        public override string ToString()
        {
            return ToString(0, true);
        }

        public string ToString(int identetionLevel, bool newLineBetweenLines)
        {
            String identation = "   ".Multiply(identetionLevel);
            String innerIdentation = identation + " ".Multiply(3);
            return $"{identation}{GetType().Name}\n" +
                                    $"{innerIdentation}* Vertices: {Vertices?.Count}\n" +
                                    $"{innerIdentation}* Textures coord: {TextureCoordinates?.Count}\n" +
                                    $"{innerIdentation}* Triangle indices: {TriangleIndices?.Count}";
        }
    }
}
