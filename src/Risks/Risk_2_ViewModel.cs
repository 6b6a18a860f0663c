/*
 * Backs the second risk window, which loads risk rows for a selected asset and starts the
 * fuzzy-logic calculation. Selection handling matches the first risk view: the asset's general
 * risk becomes a percent label, the field list depends on node type, and per-threat rows come from
 * AssetThreatRisks. Unlike that view, the constructor computes nothing, and CalculateFuzzyRisk
 * does not reload the selection.
 */
using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.ObjectClasses;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IS_TMaRAS.Risks
{
    class Risk_2_ViewModel : InformationAssets_ViewModel
    {
        private TreeNode selectedNode;
        private String selectedAssetRisk = "";
        public TreeNode SelectedNode
        {
            get => selectedNode;
            set
            {
                selectedNode = value;
                // A null node clears only the label; Risks and the field list stay as they were.
                if (SelectedNode == null)
                {
                    SelectedAssetRisk = "";
                    OnPropertyChanged("SelectedNode");
                    return;
                }
                try
                {
                    // GRIF_general_risk of the asset, found by its exact id and name; null without a row.
                    SelectedAssetRisk = DBconnector.GetColumn("AssetRisks", new string[] { "@Asset_Id", "@Asset_Name" }, new string[] { SelectedNode.Id, SelectedNode.Name }, "GRIF_general_risk").FirstOrDefault();
                }
                catch (ArgumentNullException)
                {
                    // The label keeps its previous value when this recompute runs.
                    GRIF_Risk.CalculateAll_General_AssetRisks();
                }

                // Other node types leave SelectedNodeField_Values unchanged.
                switch (SelectedNode.NodeType())
                {
                    case "Employee":
                        SelectedNodeField_Values = ObjectClasses.Field_Value.GetFieldsList(DBconnector.GetColumnNames("Employees").ToArray(), SelectedNode.Employee.ParamsForInsertSQL_query()[1]);
                        break;

                    case "MaterialResource":
                        SelectedNodeField_Values = ObjectClasses.Field_Value.GetFieldsList(DBconnector.GetColumnNames("MaterialResources").ToArray(), SelectedNode.MaterialResource.ParamsForInsertSQL_query()[1]);
                        break;

                    case "InformationResource":
                        SelectedNodeField_Values = ObjectClasses.Field_Value.GetFieldsList(DBconnector.GetColumnNames("Resources").ToArray(), SelectedNode.InformationResource.ParamsForInsertSQL_query()[1]);
                        break;

                    case "Software":
                        SelectedNodeField_Values = ObjectClasses.Field_Value.GetFieldsList(DBconnector.GetColumnNames("SoftwareAssets").ToArray(), SelectedNode.Software.ParamsForInsertSQL_query()[1]);
                        break;
                }
                // Rows are parsed in the 10-column layout, so they include the fuzzy-logic values.
                Risks = Risk.ParseFromDataTable(DBconnector.GetRows("AssetThreatRisks", new string[] { "@Id", "@Name" }, new string[] { SelectedNode.Get_ID_Name()[0], SelectedNode.Get_ID_Name()[1] }), true);
                OnPropertyChanged("SelectedNode");
            }
        }
        public String SelectedAssetRisk
        {
            get => selectedAssetRisk;
            set
            {
                // Null maps to empty. A non-empty value that is not a number makes double.Parse
                // throw.
                if (value == null)
                {
                    selectedAssetRisk = "";
                }
                else
                {
                    if (!value.Equals(""))
                    {
                        // The stored value is already a percentage, as in the first view.
                        double res = double.Parse(value);
                        selectedAssetRisk = res.ToString() + "%";
                    }
                    else
                    {
                        selectedAssetRisk = value;
                    }
                }
                OnPropertyChanged("SelectedAssetRisk");
            }
        }
        /// <summary>
        /// The computation is handed to FuzzyLogicRisk; Risks is refreshed only when SelectedNode
        /// is set again.
        /// </summary>
        public void CalculateFuzzyRisk()
        {
            var fuzzyLogicRisk = new FuzzyLogicRisk();
            fuzzyLogicRisk.CalculateAll_Fuzzy_AssetThreatRisks();
        }
        private ObservableCollection<Risk> risks = new ObservableCollection<Risk>();


        public ObservableCollection<Risk> Risks
        {
            get => risks; set
            {
                risks = value;
                OnPropertyChanged("Risks");
            }
        }

        /// <summary>
        /// No risks are computed here, so selections read whatever AssetRisks and AssetThreatRisks
        /// already hold.
        /// </summary>
        public Risk_2_ViewModel()
        {
        }
    }

}
