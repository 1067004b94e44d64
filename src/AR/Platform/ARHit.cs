/*
 * Value struct for one raycast result: a world-space point, a local-space point and a distance.
 * ToString builds a multi-line dump with the type name as the header and one line for each field.
 */
using System;
using ValroBex.Core;
using ValroBex.Foundation.Extensions;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public struct ARHit : IDebuggable
    {
        public Vector3 PointWorld;
        public Vector3 PointLocal;
        public double Distance;

        public override string ToString()
        {
            return ToString(0, true);
        }

        public string ToString(int identetionLevel, bool newLineBetweenLines)
        {
            String identation = "   ".Multiply(identetionLevel);
            // Field lines are indented three spaces deeper than the header line.
            String innerIdentation = identation + " ".Multiply(3);
            return $"{identation}{GetType().Name}\n" +
                        $"{innerIdentation}* Point World: {PointWorld}\n" +
                        $"{innerIdentation}* Point Local: {PointLocal}\n" +
                        $"{innerIdentation}* Distance: {Distance}";
        }
    }
}
