/*
 * Serializable switches for point cloud, plane detection and light estimation. The visualization
 * flags report true only when the feature they show is also enabled.
 */
using ValroBex.Core;
using ValroBex.Foundation.Extensions;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    [System.Serializable]
    public struct ARSettings : IDebuggable
    {
        public bool EnablePointCloud;
        public bool EnablePlaneDetection;
        public bool EnableLightEstimation;

        [SerializeField]
        private bool _enablePlaneVisualization;
        public bool EnablePlaneVisualization
        {
            // The stored flag is kept as set: with it true and EnablePlaneDetection false this
            // reads false, and it reads true again once detection is enabled.
            get => _enablePlaneVisualization && EnablePlaneDetection;
            set => _enablePlaneVisualization = value;
        }

        [SerializeField]
        private bool _enablePointCloudVisualization;
        public bool EnablePointCloudVisualization
        {
            // Same rule as above: the visualization flag follows EnablePointCloud without losing
            // its own stored value.
            get => _enablePointCloudVisualization && EnablePointCloud;
            set => _enablePointCloudVisualization = value;
        }

        #region Debugging

        public override string ToString()
        {
            return ToString(0, true);
        }

        /// <summary>
        /// Prints the type name, then one field per line, each indented three spaces deeper than
        /// the name.
        /// </summary>
        public string ToString(int identetionLevel, bool newLineBetweenLines)
        {
            string identation = "   ".Multiply(identetionLevel);
            string increasedIdentation = identation + " ".Multiply(3);
            return $"{identation}{GetType().Name}\n" +
                   $"{increasedIdentation}* Enable point cloud: {EnablePointCloud}\n" +
                   $"{increasedIdentation}* Enable point cloud visualization: {EnablePointCloudVisualization}\n" +
                   $"{increasedIdentation}* Enable plane detection: {EnablePlaneDetection}\n" +
                   $"{increasedIdentation}* Enable plane visualization: {EnablePlaneVisualization}\n" +
                   $"{increasedIdentation}* Enable light estimation: {EnableLightEstimation}\n";
        }
        
        #endregion
    }
}
