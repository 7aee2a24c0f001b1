/*
 * Models a fixed-depth asset tree and a plant lookup. A root holds AssetHierarchy nodes, which
 * hold Child nodes, which hold SubChild leaves, so the tree can be no deeper than four levels;
 * every node names its asset by serial number and commercial reference through Identification.
 * AssetPlantInfo separately pairs such identifications with a plant id and plant name.
 */
using System.Collections.Generic;

namespace CommonWebApiLibrary.Model.RequestInfo
{
    public class ApmFactoryAssetHierarchy
    {
        public ApmFactoryAssetHierarchy()
        {
            children = new List<AssetHierarchy>();
        }
        public Identification identification { get; set; }
        public string installationType { get; set; }
        public List<AssetHierarchy> children { get; set; }
    }


    public class AssetHierarchy
    {
        public Identification identification { get; set; }
        public string installationType { get; set; }
        /// <summary>
        /// Unlike the root and Child, this list is not created in a constructor, so it is null
        /// until assigned and adding to it first throws.
        /// </summary>
        public List<Child> children { get; set; }
    }

    public class Child
    {
        public Child()
        {
            children = new List<SubChild>();
        }
        public string installationType { get; set; }
        public Identification identification { get; set; }
        public List<SubChild> children { get; set; }
    }

    /// <summary>
    /// Has no children list, which ends the tree at this level.
    /// </summary>
    public class SubChild
    {
        public string installationType { get; set; }
        public Identification identification { get; set; }
    }

    public class Identification
    {
        public AssetId assetId { get; set; }
        public ProductTypeId productTypeId { get; set; }
    }

    public class AssetId
    {
        public string serialNumber { get; set; }
    }

    public class ProductTypeId
    {
        public string commRef { get; set; }
    }

    public class AssetPlantInfo
    {
        public AssetPlantInfo()
        {
            assets = new List<Asset>();
        }
        public List<Asset> assets { get; set; }
    }

    public class Asset
    {
        public Identification identification { get; set; }

        public ManufacturingPlantDetails manufacturingPlantDetails { get; set; }

    }

    public class ManufacturingPlantDetails
    {
        public string erpPlantId { get; set; }
        public string plantName { get; set; }
    }
}
