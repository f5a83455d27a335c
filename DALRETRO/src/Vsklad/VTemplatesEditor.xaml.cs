/*
 * Keeps eight selection controls in step with eight allocation-algorithm properties of one
 * Product, in both directions. The constructor builds the choice lists and assigns them as item
 * sources; SetData then attaches a product, subscribes to its PropertyChanged and pushes every
 * current value into its control. Product changes flow back through
 * paymentsAllocation_PropertyChanged to the matching Refresh method, while user picks flow through
 * the SelectedIndexChanged handlers into the product. Each Refresh detaches its handler while it
 * sets the selection, so the two directions never feed each other in a loop.
 */
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Vsklad
{
    public partial class VTemplatesEditor
    {
        /// <summary>
        /// Stays null until SetData runs; the Refresh methods and selection handlers read it
        /// without a null check, so SetData must come before any of them.
        /// </summary>
        private Product product = null;

        /// <summary>
        /// Pairs an enum value with its display text; the handlers cast SelectedItem back to this
        /// type to read the enum.
        /// </summary>
        private class AllocationAlgorithmItem
        {
            public AllocationAlgorithm AllocationAlgorithm { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// One instance is the item source of four controls (eDuty, eSafeDuty, eAntidemping,
        /// eSpecial), so any change to it shows in all four.
        /// </summary>
        private List<AllocationAlgorithmItem> allocationAlgorithmList = new List<AllocationAlgorithmItem>();
        /// <summary>
        /// Holds four choices with no CustomsCost entry, because these choices distribute the
        /// customs cost itself.
        /// </summary>
        private List<AllocationAlgorithmItem> allocationAlgorithmListForCustomsCost = new List<AllocationAlgorithmItem>();
        /// <summary>
        /// Same choices as the shared list plus AccrualBasis at the top, six in all.
        /// </summary>
        private List<AllocationAlgorithmItem> allocationAlgorithmListForNDS = new List<AllocationAlgorithmItem>();
        /// <summary>
        /// Filled with seven items here, but RefreshSborAlgorithms clears and refills this same
        /// instance, leaving six or seven.
        /// </summary>
        private List<AllocationAlgorithmItem> allocationAlgorithmListForSbor = new List<AllocationAlgorithmItem>();
        /// <summary>
        /// The shared list's five choices plus EngineVolume, which appears in no other list.
        /// </summary>
        private List<AllocationAlgorithmItem> allocationAlgorithmListForExcise = new List<AllocationAlgorithmItem>();
        
        public VTemplatesEditor()
        {
            // Must run first so the named controls assigned below exist.
            InitializeComponent();

            // The order of the Add calls is the order the choices appear in the control.
            allocationAlgorithmListForCustomsCost.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Cost, Name = "Пропорционально стоимости" });
            allocationAlgorithmListForCustomsCost.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Brutto, Name = "Пропорционально весу брутто" });
            allocationAlgorithmListForCustomsCost.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Netto, Name = "Пропорционально весу нетто" });
            allocationAlgorithmListForCustomsCost.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Evenly, Name = "Равномерно" });

            allocationAlgorithmList.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Cost, Name = "Пропорционально стоимости" });
            allocationAlgorithmList.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CustomsCost, Name = "Пропорционально таможенной стоимости" });
            allocationAlgorithmList.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Brutto, Name = "Пропорционально весу брутто" });
            allocationAlgorithmList.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Netto, Name = "Пропорционально весу нетто" });
            allocationAlgorithmList.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Evenly, Name = "Равномерно" });

            allocationAlgorithmListForExcise.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Cost, Name = "Пропорционально стоимости" });
            allocationAlgorithmListForExcise.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CustomsCost, Name = "Пропорционально таможенной стоимости" });
            allocationAlgorithmListForExcise.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Brutto, Name = "Пропорционально весу брутто" });
            allocationAlgorithmListForExcise.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Netto, Name = "Пропорционально весу нетто" });
            allocationAlgorithmListForExcise.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Evenly, Name = "Равномерно" });
            allocationAlgorithmListForExcise.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.EngineVolume, Name = "Пропорционально объему двигателя" });

            // Only this list offers AccrualBasis.
            allocationAlgorithmListForNDS.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.AccrualBasis, Name = "Пропорционально основе начисления НДС" });
            allocationAlgorithmListForNDS.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Cost, Name = "Пропорционально стоимости" });
            allocationAlgorithmListForNDS.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CustomsCost, Name = "Пропорционально таможенной стоимости" });
            allocationAlgorithmListForNDS.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Brutto, Name = "Пропорционально весу брутто" });
            allocationAlgorithmListForNDS.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Netto, Name = "Пропорционально весу нетто" });
            allocationAlgorithmListForNDS.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Evenly, Name = "Равномерно" });

            // Cost is shown with different text here than in the other lists, but it maps to the
            // same enum value.
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Cost, Name = "Пропорционально стоимости в товаре ДТ" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CustomsCost, Name = "Пропорционально таможенной стоимости" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Brutto, Name = "Пропорционально весу брутто" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Netto, Name = "Пропорционально весу нетто" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Evenly, Name = "Равномерно" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Quantity, Name = "По количеству товара" });
            // The constructor always offers CostAllProductsDT; only RefreshSborAlgorithms can drop
            // it.
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CostAllProductsDT, Name = "Пропорционально стоимости по всем товарам ДТ" });

            eSbor.ItemsSource = allocationAlgorithmListForSbor;
            eDuty.ItemsSource = allocationAlgorithmList;
            eExcise.ItemsSource = allocationAlgorithmListForExcise;
            eNDS.ItemsSource = allocationAlgorithmListForNDS;
            // eDuty, eSafeDuty, eAntidemping and eSpecial all draw from the one shared list.
            eSafeDuty.ItemsSource = allocationAlgorithmList;
            eAntidemping.ItemsSource = allocationAlgorithmList;
            eSpecial.ItemsSource = allocationAlgorithmList;
            eCustomsCost.ItemsSource = allocationAlgorithmListForCustomsCost;
        }

        /// <summary>
        /// Rebuilds the eSbor choices, offering CostAllProductsDT only when allowCostAllProductsDT
        /// is true. The handler is detached for the whole swap, so selection changes caused by
        /// emptying or reassigning the source never write into product. The product's current value
        /// is not reselected here; RefreshSbor or SetData does that.
        /// </summary>
        public void RefreshSborAlgorithms(bool allowCostAllProductsDT)
        {
            eSbor.SelectedIndexChanged -= eSbor_SelectedIndexChanged;
            // List<T> raises no change notice, so the source is cleared first and reassigned at
            // the end to make the control reload the changed list.
            eSbor.ItemsSource = null;
            allocationAlgorithmListForSbor.Clear();
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Cost, Name = "Пропорционально стоимости в товаре ДТ" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CustomsCost, Name = "Пропорционально таможенной стоимости" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Brutto, Name = "Пропорционально весу брутто" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Netto, Name = "Пропорционально весу нетто" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Evenly, Name = "Равномерно" });
            allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.Quantity, Name = "По количеству товара" });
            // With false the list ends with Quantity (six items). A product that already holds
            // CostAllProductsDT then has no matching item, and RefreshSbor will show an empty
            // selection.
            if (allowCostAllProductsDT)
            {
                allocationAlgorithmListForSbor.Add(new AllocationAlgorithmItem { AllocationAlgorithm = AllocationAlgorithm.CostAllProductsDT, Name = "Пропорционально стоимости по всем товарам ДТ" });
            }
            eSbor.ItemsSource = allocationAlgorithmListForSbor;
            eSbor.SelectedIndexChanged += eSbor_SelectedIndexChanged;
        }
        public void SetEnabledSbor(bool isEnabled)
        {
            // Only toggles the control; the product's stored value is left as it is.
            eSbor.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Attaches a product, which must be non-null because it is dereferenced right away. The
        /// previous product is unsubscribed first, so its later property changes no longer move
        /// these controls.
        /// </summary>
        public void SetData(string title, Product product)
        {
            if(this.product != null)
                this.product.PropertyChanged -= paymentsAllocation_PropertyChanged;
            this.product = product;
            this.product.PropertyChanged += paymentsAllocation_PropertyChanged;

            tbTitle.Text = title;
            // Each call touches only its own control, so their order does not matter.
            RefreshSbor();
            RefreshDuty();
            RefreshExcise();
            RefreshNDS();
            RefreshSafeDuty();
            RefreshAntidemping();
            RefreshSpecial();
            RefreshCustomsCost();
        }

        /// <summary>
        /// Sends a change to the one Refresh method for that property; any other property name is
        /// ignored. Each case string must match the property name exactly, including the "Algoritm"
        /// spelling used for the antidemping property.
        /// </summary>
        private void paymentsAllocation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName) {
                case "PaymentSborAllocationAlgorithm":
                    RefreshSbor();
                    break;
                case "PaymentDutyAllocationAlgorithm":
                    RefreshDuty();
                    break;
                case "PaymentExciseAllocationAlgorithm":
                    RefreshExcise();
                    break;
                case "PaymentNDSAllocationAlgorithm":
                    RefreshNDS();
                    break;
                case "PaymentSafeDutyAllocationAlgorithm":
                    RefreshSafeDuty();
                    break;
                case "PaymentAntidempingAllocationAlgoritm":
                    RefreshAntidemping();
                    break;
                case "PaymentSpecialAllocationAlgorithm":
                    RefreshSpecial();
                    break;
                case "CustomsCostAllocationAlgorithm":
                    RefreshCustomsCost();
                    break;
            }    
        }
                
        /// <summary>
        /// Detaches the handler, sets the selection and reattaches it. Without this, showing the
        /// product's value would run the handler, write the same value back and possibly start the
        /// refresh again. FirstOrDefault returns null when no item holds the value (for example
        /// None, or CostAllProductsDT after RefreshSborAlgorithms(false)), and the control then
        /// shows nothing.
        /// </summary>
        private void RefreshSbor()
        {
            eSbor.SelectedIndexChanged -= eSbor_SelectedIndexChanged;
            eSbor.SelectedItem = allocationAlgorithmListForSbor.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentSborAllocationAlgorithm);
            eSbor.SelectedIndexChanged += eSbor_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern, but the lookup is in the shared list.
        /// </summary>
        private void RefreshDuty()
        {
            eDuty.SelectedIndexChanged -= eDuty_SelectedIndexChanged;
            eDuty.SelectedItem = allocationAlgorithmList.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentDutyAllocationAlgorithm);
            eDuty.SelectedIndexChanged += eDuty_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern against the excise list, so an EngineVolume value only matches here.
        /// </summary>
        private void RefreshExcise()
        {
            eExcise.SelectedIndexChanged -= eExcise_SelectedIndexChanged;
            eExcise.SelectedItem = allocationAlgorithmListForExcise.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentExciseAllocationAlgorithm);
            eExcise.SelectedIndexChanged += eExcise_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern; AccrualBasis only matches in this list.
        /// </summary>
        private void RefreshNDS()
        {
            eNDS.SelectedIndexChanged -= eNDS_SelectedIndexChanged;
            eNDS.SelectedItem = allocationAlgorithmListForNDS.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentNDSAllocationAlgorithm);
            eNDS.SelectedIndexChanged += eNDS_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern on the shared list.
        /// </summary>
        private void RefreshSafeDuty()
        {
            eSafeDuty.SelectedIndexChanged -= eSafeDuty_SelectedIndexChanged;
            eSafeDuty.SelectedItem = allocationAlgorithmList.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentSafeDutyAllocationAlgorithm);
            eSafeDuty.SelectedIndexChanged += eSafeDuty_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern on the shared list.
        /// </summary>
        private void RefreshAntidemping()
        {
            eAntidemping.SelectedIndexChanged -= eAntidemping_SelectedIndexChanged;
            eAntidemping.SelectedItem = allocationAlgorithmList.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentAntidempingAllocationAlgoritm);
            eAntidemping.SelectedIndexChanged += eAntidemping_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern on the shared list.
        /// </summary>
        private void RefreshSpecial()
        {
            eSpecial.SelectedIndexChanged -= eSpecial_SelectedIndexChanged;
            eSpecial.SelectedItem = allocationAlgorithmList.FirstOrDefault(a => a.AllocationAlgorithm == product.PaymentSpecialAllocationAlgorithm);
            eSpecial.SelectedIndexChanged += eSpecial_SelectedIndexChanged;
        }
        /// <summary>
        /// Same pattern; a product value of CustomsCost finds no item here and shows an empty
        /// selection.
        /// </summary>
        private void RefreshCustomsCost()
        {
            eCustomsCost.SelectedIndexChanged -= eCustomsCost_SelectedIndexChanged;
            eCustomsCost.SelectedItem = allocationAlgorithmListForCustomsCost.FirstOrDefault(a => a.AllocationAlgorithm == product.CustomsCostAllocationAlgorithm);
            eCustomsCost.SelectedIndexChanged += eCustomsCost_SelectedIndexChanged;
        }

        /// <summary>
        /// Raised only from eSbor_SelectedIndexChanged, never from SetData or a Refresh method,
        /// because the handler is detached while those set the selection.
        /// </summary>
        public event EventHandler NeedReallocate;

        /// <summary>
        /// Writes the user's pick into the product; an empty selection is stored as None, which a
        /// later Refresh shows as empty again. If the product raises PropertyChanged for this
        /// write, RefreshSbor reselects the same item with the handler detached.
        /// </summary>
        private void eSbor_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentSborAllocationAlgorithm = (eSbor.SelectedItem != null) ? ((AllocationAlgorithmItem)eSbor.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
            // Tests the value just stored, so the event follows a pick of CostAllProductsDT and no
            // other choice, and only when someone has subscribed.
            if (product.PaymentSborAllocationAlgorithm == AllocationAlgorithm.CostAllProductsDT && NeedReallocate != null)
                NeedReallocate(this, new EventArgs());
        }

        /// <summary>
        /// Same mapping for the duty property, with null stored as None.
        /// </summary>
        private void eDuty_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentDutyAllocationAlgorithm = (eDuty.SelectedItem != null) ? ((AllocationAlgorithmItem)eDuty.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }

        /// <summary>
        /// Same mapping for the excise property.
        /// </summary>
        private void eExcise_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentExciseAllocationAlgorithm = (eExcise.SelectedItem != null) ? ((AllocationAlgorithmItem)eExcise.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }

        /// <summary>
        /// Same mapping for the NDS property.
        /// </summary>
        private void eNDS_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentNDSAllocationAlgorithm = (eNDS.SelectedItem!=null) ? ((AllocationAlgorithmItem)eNDS.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }

        /// <summary>
        /// Same mapping for the safe-duty property.
        /// </summary>
        private void eSafeDuty_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentSafeDutyAllocationAlgorithm = (eSafeDuty.SelectedItem!=null) ? ((AllocationAlgorithmItem)eSafeDuty.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }

        /// <summary>
        /// Same mapping, writing the property spelled "Algoritm".
        /// </summary>
        private void eAntidemping_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentAntidempingAllocationAlgoritm = (eAntidemping.SelectedItem!=null) ? ((AllocationAlgorithmItem)eAntidemping.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }

        /// <summary>
        /// Same mapping for the special property.
        /// </summary>
        private void eSpecial_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.PaymentSpecialAllocationAlgorithm = (eSpecial.SelectedItem!=null) ? ((AllocationAlgorithmItem)eSpecial.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }

        /// <summary>
        /// Same mapping for the customs-cost property, whose choices come from the four-item list.
        /// </summary>
        private void eCustomsCost_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            product.CustomsCostAllocationAlgorithm = (eCustomsCost.SelectedItem != null) ? ((AllocationAlgorithmItem)eCustomsCost.SelectedItem).AllocationAlgorithm : AllocationAlgorithm.None;
        }
    }
}
