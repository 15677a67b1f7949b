/*
 * Static lookup tables keyed mostly by dotted option paths such as widget.option.subOption. They
 * map a path to a replacement Type, to extra primitive or complex type names, or to membership in
 * a named set. Overrides live in a case-insensitive dictionary that stays empty until
 * RegisterOverriddenTypes runs; GetOverriddenType reads it and returns null for unlisted paths.
 * The extra-type dictionaries and the known-object set are filled by static initializers and
 * compare names case-sensitively. AmbientComplexTypes holds bare type names rather than paths.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.SmdCommon {
    public static class ObjectRegistry {
        /// <summary>
        /// Every path in one call maps to the same Type instance. Dictionary.Add throws
        /// ArgumentException for a key already present, ignoring case. So a path may appear in only
        /// one call, and RegisterOverriddenTypes can run only once per process.
        /// </summary>
        static void OverrideType(IEnumerable<string> options, Type type) {
            foreach(var option in options)
                _overrides.Add(option, type);
        }

        /// <summary>
        /// Must run before GetOverriddenType is used, because until then every lookup returns null.
        /// Each group below gives all of its paths one shared Type, built from the flags and type
        /// names shown.
        /// </summary>
        public static void RegisterOverriddenTypes() {
            OverrideType(
                new[] {
                    "dxCircularGauge.scale.customMinorTicks",
                    "dxCircularGauge.scale.customTicks",
                    "dxLinearGauge.scale.customMinorTicks",
                    "dxLinearGauge.scale.customTicks",
                    "dxCircularGauge.subvalues",
                    "dxLinearGauge.subvalues",
                    "dxTreeMap.colorizer.range",
                    "dxVectorMap.bounds",
                    "dxVectorMap.center",
                    "dxVectorMap.layers.colorGroups",
                    "dxVectorMap.layers.sizeGroups",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "double" }
            });
            // Page sizes get int32 elements, not the double used by the gauge and map paths above.
            OverrideType(
                new[] {
                    "dxDataGrid.pager.allowedPageSizes",
                    "dxTreeList.pager.allowedPageSizes",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "int32" }
            });
            // The only group that sets both IsCollection and IsFunc; it also carries the date
            // primitive.
            OverrideType(
                new[] {
                    "dxCalendar.disabledDates",
                    "dxDateBox.disabledDates"
                },
                new Type {
                    IsCollection = true,
                    IsFunc = true,
                    PrimitiveTypes = new[] { "date" }
            });
            // VizScaleBreak is the name ExtraObjectsProvider.GetComplexTypeName returns for a
            // member named ScaleBreak, so these paths refer to that renamed extra object.
            OverrideType(
                new[] {
                    "dxRangeSelector.scale.breaks",
                    "dxChart.valueAxis.breaks",
                    "dxChart.argumentAxis.breaks",
                },
                new Type {
                    IsCollection = true,
                    ComplexTypes = new[] { "VizScaleBreak" }
            });
            // Keyed by the bare type name with no widget prefix, matching the ScaleBreak entry in
            // ExtraObjectsProvider.KnownExtraObjects. It sets IsCollection and names no element
            // types.
            OverrideType(
                new[] { "ScaleBreak" },
                new Type { IsCollection = true }
            );
            // Three primitive types in one Type. The holiday and workday paths below get the same
            // three, but each group builds its own instance.
            OverrideType(
                new[] {
                    "dxChart.argumentAxis.categories",
                    "dxChart.valueAxis.categories",
                    "dxPolarChart.argumentAxis.categories",
                    "dxPolarChart.valueAxis.categories",
                    "dxRangeSelector.scale.categories",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "double", "string", "date" }
            });
            OverrideType(
                new[] {
                    "dxChart.argumentAxis.holidays",
                    "dxRangeSelector.scale.holidays",
                    "dxChart.argumentAxis.singleWorkdays",
                    "dxRangeSelector.scale.singleWorkdays",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "double", "string", "date" }
            });
            // workWeek gets int32 elements, unlike holidays and singleWorkdays on the same axes.
            OverrideType(
                new[] {
                    "dxChart.argumentAxis.workWeek",
                    "dxRangeSelector.scale.workWeek",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "int32" }
            });
            OverrideType(
                new[] {
                    "dxScheduler.groups",
                    "dxScheduler.views.groups",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "string" }
            });
            // The only override rooted at PivotGridDataSource rather than a dx widget name; it
            // allows double and string elements.
            OverrideType(
                new[] {
                    "PivotGridDataSource.fields.sortBySummaryPath",
                },
                new Type {
                    IsCollection = true,
                    PrimitiveTypes = new[] { "double", "string" }
            });
            // IsCollection is not set here, so each path gets a single int32 value. The list mixes
            // top-level widget options with nested item paths such as
            // dxResponsiveBox.items.location.row.
            OverrideType(
                new[] {
                   "dxAutocomplete.maxLength",
                   "dxDateBox.maxLength",
                   "dxSelectBox.maxLength",
                   "dxTextArea.maxLength",
                   "dxTextBox.maxLength",
                   "dxTagBox.maxDisplayedTags",
                   "dxResponsiveBox.items.location.row",
                    "dxResponsiveBox.items.location.col",
                    "dxDataGridColumn.ownerBand",
                    "dxScheduler.cellDuration",
                    "dxScheduler.views.agendaDuration",
                    "dxScheduler.views.cellDuration",
                },
                new Type {
                    PrimitiveTypes = new[] { "int32" }
            });

            // A single value allowed to be either string or int32.
            OverrideType(
                new[] {
                    "dxDataGrid.sortByGroupSummaryInfo.summaryItem",
                },
                new Type {
                    PrimitiveTypes = new[] { "string", "int32" }
                });
            // Sets IsCollection together with the any primitive. This path is also in
            // knownObjectOptions below, so it appears in two tables.
            OverrideType(
                new[] {
                    "dxValidator.adapter.validationRequestsCallbacks"
                },
                new Type {
                    PrimitiveTypes = new[] { "any" },
                    IsCollection = true
                });

            // Gives dxCheckBox.value the bool primitive alone.
            OverrideType(
                new[] {
                    "dxCheckBox.value"
                },
                new Type {
                    PrimitiveTypes = new[] { "bool" }
                });    
        }

        /// <summary>
        /// Lookups ignore case, so DXDATAGRID.PAGER.ALLOWEDPAGESIZES finds the
        /// dxDataGrid.pager.allowedPageSizes entry. It is declared after the methods that use it,
        /// but static field initializers run before any static member is used.
        /// </summary>
        static IDictionary<string, Type> _overrides = new Dictionary<string, Type>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Each array is built once and shared by several keys, so changing an element through one
        /// key changes it for all of them. The eight rule names are the same as
        /// PreprocessHelper.KnownValidationRules, in a different order.
        /// </summary>
        static IReadOnlyDictionary<string, string[]> InitExtraComplexTypes() {
            var formItems = new [] { "FormSimpleItem", "FormGroupItem", "FormTabbedItem", "FormEmptyItem" };
            var validationRules = new[] { "RequiredRule", "NumericRule", "RangeRule", "StringLengthRule", "CustomRule", "CompareRule", "PatternRule", "EmailRule" };

            return new Dictionary<string, string[]>() {
                { "dxForm.items", formItems },
                { "FormGroupItem.items", formItems },
                { "FormTabbedItem.tabs.items", formItems },
                { "dxValidator.validationRules", validationRules },
                { "DataGridColumn.validationRules", validationRules },
                { "FormSimpleItem.validationRules", validationRules },
                { "TreeListColumn.validationRules", validationRules },
            };
        }

        /// <summary>
        /// Uses the default case-sensitive comparer, unlike _overrides. Only
        /// dxScheduler.currentView is listed, with string as its extra type.
        /// </summary>
        public static IReadOnlyDictionary<string, string[]> ExtraPrimitiveTypes = new Dictionary<string, string[]>() {
            { "dxScheduler.currentView", new[]{"string"} }
        };

        /// <summary>
        /// Static initializers run in text order. InitExtraComplexTypes reads no other static
        /// field, so its position among them does not matter.
        /// </summary>
        public static IReadOnlyDictionary<string, string[]> ExtraComplexTypes = InitExtraComplexTypes();

        /// <summary>
        /// Returns the Type stored for the path, shared with the other paths of its group. Returns
        /// null when the path is unlisted or RegisterOverriddenTypes has not run yet.
        /// </summary>
        public static Type GetOverriddenType(string optionFullName) {
            if(_overrides.ContainsKey(optionFullName))
                return _overrides[optionFullName];
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match against the paths below, so dxdatagrid.elementAttr returns
        /// false.
        /// </summary>
        public static bool IsKnownObjectOption(string name) {
            return knownObjectOptions.Contains(name);
        }

        /// <summary>
        /// Dotted option paths, mostly a widget name plus an option. Some are nested, such as
        /// dxPopup.toolbarItems.options, and some are rooted at a type, such as
        /// animationConfig.from.
        /// </summary>
        static ICollection<string> knownObjectOptions = new HashSet<string> {
            "dxAutocomplete.inputAttr",
            "dxColorBox.inputAttr",
            "dxLookup.inputAttr",
            "dxDateBox.inputAttr",
            "dxNumberBox.inputAttr",
            "dxSelectBox.inputAttr",
            "dxDropDownBox.inputAttr",
            "dxTagBox.inputAttr",
            "dxTextArea.inputAttr",
            "dxTextBox.inputAttr",
            "dxAutocomplete.elementAttr",
            "dxAccordion.elementAttr",
            "dxActionSheet.elementAttr",
            "dxBox.elementAttr",
            "dxButton.elementAttr",
            "dxCalendar.elementAttr",
            "dxCheckBox.elementAttr",
            "dxColorBox.elementAttr",
            "dxContextMenu.elementAttr",
            "dxDataGrid.elementAttr",
            "dxDateBox.elementAttr",
            "dxDeferRendering.elementAttr",
            "dxDrawer.elementAttr",
            "dxForm.elementAttr",
            "dxFileUploader.elementAttr",
            "dxFilterBuilder.elementAttr",
            "dxFunnel.elementAttr",
            "dxGallery.elementAttr",
            "dxList.elementAttr",
            "dxLoadIndicator.elementAttr",
            "dxLoadPanel.elementAttr",
            "dxLookup.elementAttr",
            "dxMap.elementAttr",
            "dxMenu.elementAttr",
            "dxMultiView.elementAttr",
            "dxNavBar.elementAttr",
            "dxNumberBox.elementAttr",
            "dxSelectBox.elementAttr",
            "dxTagBox.elementAttr",
            "dxTextBox.elementAttr",
            "dxTextArea.elementAttr",
            "dxPanorama.elementAttr",
            "dxPivot.elementAttr",
            "dxPivotGrid.elementAttr",
            "dxPivotGridFieldChooser.elementAttr",
            "dxPopover.elementAttr",
            "dxPopup.elementAttr",
            "dxProgressBar.elementAttr",
            "dxRadioGroup.elementAttr",
            "dxRangeSlider.elementAttr",
            "dxResizable.elementAttr",
            "dxResponsiveBox.elementAttr",
            "dxRichTextEditor.elementAttr",
            "dxScheduler.elementAttr",
            "dxScrollView.elementAttr",
            "dxSlideOut.elementAttr",
            "dxSlideOutView.elementAttr",
            "dxSlider.elementAttr",
            "dxSwitch.elementAttr",
            "dxTabPanel.elementAttr",
            "dxTabs.elementAttr",
            "dxTileView.elementAttr",
            "dxToast.elementAttr",
            "dxToolbar.elementAttr",
            "dxTooltip.elementAttr",
            "dxTreeView.elementAttr",
            "dxValidationGroup.elementAttr",
            "dxValidationSummary.elementAttr",
            "dxValidator.elementAttr",
            "dxBarGauge.elementAttr",
            "dxBullet.elementAttr",
            "dxChart.elementAttr",
            "dxCircularGauge.elementAttr",
            "dxLinearGauge.elementAttr",
            "dxPieChart.elementAttr",
            "dxPolarChart.elementAttr",
            "dxRangeSelector.elementAttr",
            "dxSparkline.elementAttr",
            "dxTreeMap.elementAttr",
            "dxVectorMap.elementAttr",
            "dxTreeList.elementAttr",
            "dxDropDownBox.elementAttr",
            "dxRecurrenceEditor.elementAttr",
            "dxSankey.elementAttr",
            "dxFileUploader.value",
            "dxLookup.value",
            "dxRadioGroup.value",
            "dxRichTextEditor.value",
            "dxSelectBox.value",
            "dxTagBox.value",
            "dxDropDownBox.value",
            "DataGridColumn.filterValue",
            "DataGridColumn.filterValues",
            "TreeListColumn.filterValue",
            "TreeListColumn.filterValues",
            "dxDataGrid.selectedRowKeys",
            "dxTreeList.selectedRowKeys",
            "dxTreeList.expandedRowKeys",
            "dxTreeView.rootValue",
            "dxTreeList.rootValue",
            "dxVectorMap.projection",
            "dxPopover.toolbarItems.options",
            "dxPopup.toolbarItems.options",
            "dxToolbar.items.options",
            "DataGridColumn.editorOptions",
            "TreeListColumn.editorOptions",
            "FilterBuilderField.editorOptions",
            "dxAccordion.selectedItem",
            "dxAccordion.selectedItems",
            "dxAutocomplete.selectedItem",
            "dxContextMenu.selectedItem",
            "dxContextMenu.selectedItems",
            "dxGallery.selectedItem",
            "dxList.selectedItems",
            "dxLookup.selectedItem",
            "dxMenu.selectedItem",
            "dxMultiView.selectedItem",
            "dxNavBar.selectedItem",
            "dxNavBar.selectedItems",
            "dxPanorama.selectedItem",
            "dxPivot.selectedItem",
            "dxSelectBox.selectedItem",
            "dxSlideOut.selectedItem",
            "dxTabPanel.selectedItem",
            "dxTabs.selectedItem",
            "dxTabs.selectedItems",
            "dxTagBox.selectedItems",
            "dxAccordion.selectedItemKeys",
            "dxContextMenu.selectedItemKeys",
            "dxList.selectedItemKeys",
            "dxNavBar.selectedItemKeys",
            "dxTabs.selectedItemKeys",
            "dxScheduler.selectedCellData",
            "dxNumberBox.validationError",
            "dxAutocomplete.validationError",
            "dxCalendar.validationError",
            "dxCheckBox.validationError",
            "dxColorBox.validationError",
            "dxDateBox.validationError",
            "dxFileUploader.validationError",
            "dxLookup.validationError",
            "dxProgressBar.validationError",
            "dxRadioGroup.validationError",
            "dxRangeSlider.validationError",
            "dxRichTextEditor.validationError",
            "dxSelectBox.validationError",
            "dxSlider.validationError",
            "dxSwitch.validationError",
            "dxTextBox.validationError",
            "dxTagBox.validationError",
            "dxTextArea.validationError",
            "dxDropDownBox.validationError",
            "dxRecurrenceEditor.validationError",
            "dxForm.formData",
            "dxSankey.sortData",
            "dxTextBox.maskRules",
            "dxFileUploader.uploadHeaders",
            "animationConfig.from",
            "animationConfig.to",
            "ChartSeries.tag",
            "PieChartSeries.tag",
            "PolarChartSeries.tag",
            "FormSimpleItem.editorOptions",
            "dxPivotGridFieldChooser.state",
            "dxDeferRendering.renderWhen",
            "dxValidator.adapter.validationRequestsCallbacks",
            "PivotGridDataSource.store",
            "PivotGridDataSource.fields.filterValues"
        };

        /// <summary>
        /// Holds type names, not option paths. dxCalendarOptions is written twice, but the
        /// collection initializer calls HashSet.Add, which ignores the repeat, so the set holds it
        /// once.
        /// </summary>
        public static readonly ICollection<string> AmbientComplexTypes = new HashSet<string> {
            "dxPopupOptions",
            "dxPopoverOptions",
            "dxBoxOptions",
            "dxFormOptions",
            "dxFilterBuilderOptions",
            "dxCalendarOptions",
            "dxSortableOptions",
            "dxTextBoxOptions",
            "dxCalendarOptions",
            "dxTabPanelOptions",
            "dxButtonOptions",
        };
    }

}
