/*
 * Backs the first risk window. On construction it makes sure asset-threat and asset GRIF risks are
 * stored, then shows the overall total. Setting SelectedNode loads the chosen asset's general risk
 * as a percent label, its field list and its per-threat risk rows. CalculateRisks recomputes
 * everything and replays the selection. DBconnector, SelectedNodeField_Values and
 * OnPropertyChanged come from InformationAssets_ViewModel.
 */
using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.ThreatModeling;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IS_TMaRAS.Risks
{
    class Risk_1_ViewModel : InformationAssets_ViewModel
    {
        private TreeNode selectedNode;
        private String selectedAssetRisk = "";
        private string totalrisk;
        public TreeNode SelectedNode
        {
            get => selectedNode;
            set
            {
                selectedNode = value;
                // Clearing the selection empties only the label; Risks and the field list keep
                // their previous contents.
                if (SelectedNode == null)
                {
                    SelectedAssetRisk = "";
                    OnPropertyChanged("SelectedNode");
                    return;
                }
                try
                {
                    // GRIF_general_risk of the asset, found by its exact id and name; with no row
                    // the value is null and the label stays empty.
                    SelectedAssetRisk = DBconnector.GetColumn("AssetRisks", new string[] { "@Asset_Id", "@Asset_Name" }, new string[] { SelectedNode.Id, SelectedNode.Name }, "GRIF_general_risk").FirstOrDefault();
                }
                catch (ArgumentNullException)
                {
                    // In this case the label keeps its previous value while AssetRisks is rebuilt
                    // from AssetThreatRisks.
                    GRIF_Risk.CalculateAll_General_AssetRisks();
                }

                // Node types other than these four leave SelectedNodeField_Values as it was.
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
                // Threat rows are matched on the node's Get_ID_Name pair and parsed in the
                // 10-column layout.
                Risks = Risk.ParseFromDataTable(DBconnector.GetRows("AssetThreatRisks", new string[] { "@Id", "@Name" }, new string[] { SelectedNode.Get_ID_Name()[0], SelectedNode.Get_ID_Name()[1] }), true);
                OnPropertyChanged("SelectedNode");
            }
        }
        /// <summary>
        /// Null and empty both yield an empty label. Any other value must parse as a number and
        /// gets a percent sign, so 28.5 shows as 28.5%.
        /// </summary>
        public String SelectedAssetRisk { get => selectedAssetRisk;
            set
            {
                if (value == null)
                {
                    selectedAssetRisk = "";
                }
                else
                {
                    if (!value.Equals(""))
                    {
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
        private ObservableCollection<Risk> risks = new ObservableCollection<Risk>();


        public ObservableCollection<Risk> Risks
        {
            get => risks; set
            {
                risks = value;
                OnPropertyChanged("Risks");
            }
        }


        public string TotalRisk { get => totalrisk;
            set {
                totalrisk = value;
                OnPropertyChanged("TotalRisk");
            }
        }

        public Risk_1_ViewModel()
        {
            // Recomputes when either table has no values or any empty value. Threat risks go first
            // because the asset pass reads AssetThreatRisks.
            if ((GRIF_Risk.General_AssetRisks_WereCalculated() != 1) || (GRIF_Risk.General_AssetThreatRisks_WereCalculated() != 1))
            {
                    GRIF_Risk.CalculateAll_General_AssetThreatRisks();
                    GRIF_Risk.CalculateAll_General_AssetRisks();
            }
            // The total from Calculate_Total_Risks is already rounded to 4 decimals and is shown
            // with a percent sign.
            TotalRisk = GRIF_Risk.Calculate_Total_Risks().ToString() + "%";
        }

        public void CalculateRisks()
        {
            GRIF_Risk.CalculateAll_General_AssetThreatRisks();
            GRIF_Risk.CalculateAll_General_AssetRisks();
            TotalRisk = GRIF_Risk.Calculate_Total_Risks().ToString() + "%";
            // Assigning SelectedNode to itself reruns the setter, so the label and threat rows
            // show the new values.
            if (SelectedNode != null)
            {
                SelectedNode = SelectedNode;
            }
        }
    }

}
