/*
 * ScriptableObject asset holding asset bundle settings: a flag, two Assets-relative default
 * directories, and a list of bundle entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
    public sealed class AssetBundleConstants : ScriptableObject
    {
        public bool UseBundle;
        public string BundleTargetDirectory = @"Assets/Editor Default Resources/BundleResources/";
        public string BundleDirectory = @"Assets/AssetBundles/";
        public List<CREATE_BUNDLE_DATA> m_List;
    }
}
