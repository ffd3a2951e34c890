/*
 * Builds the design-time metadata that a WPF designer attaches to the grid control and its helper
 * types, and registers it in one step. Register fills a single AttributeTableBuilder in three
 * stages. First it marks internal presenter and helper classes so they stay out of the Toolbox.
 * Then it adds per-type callbacks that give C1DataGrid and Column properties categories, ordering,
 * visibility and custom editors. Last, it adds short descriptions for several panels and helpers.
 * Nothing reaches the designer until the finished table is created and handed to MetadataStore at
 * the end of Register.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Design.Model;

namespace C1.WPF.C1DataGrid.Design
{
	/// <summary>
	/// Defines a base class for metadata registratation.
	/// </summary>
	public class MetadataBase
	{
		/// <summary>
		/// Registers the metadata.
		/// </summary>
		public virtual void Register()
		{
			// One builder collects every attribute for this call. It is a local, so each call of
			// Register starts from an empty builder and keeps nothing afterwards. Because Register
			// is virtual, a derived class that overrides it without calling the base method gets
			// none of these entries.
			AttributeTableBuilder builder = new AttributeTableBuilder();

			// Everything in this list gets ToolboxBrowsableAttribute.No through HideClasses, which
			// keeps these types from being offered as Toolbox items. The generic entry is turned
			// into its open definition, PropertyBridge<>, with double used only to name it, so the
			// attribute is keyed on the open type rather than on PropertyBridge<double>.
			// AutoDistributionGrid appears both here and in a later description callback, and both
			// attributes end up on it.
			HideClasses(builder,
				// classes
				typeof(BindingTargetsBridge),
				typeof(TemplatedElementBase),
				typeof(CellsAutoLayoutPresenterBase),
				typeof(ColumnPresenter),
				typeof(ColumnResizer),
				typeof(GridItemsPanelPresenter),
				typeof(GridItemsPresenter),
				typeof(ScrollSynchronizer),
				typeof(SplitCellPresenter),
				typeof(SplitsPresenter),
				typeof(C1VirtualizingStackPanel),
				// generic classes
				typeof(PropertyBridge<double>).GetGenericTypeDefinition(),
				// Column extensions
				typeof(C1AdornedElementPlaceholder),
				typeof(TotalResultCellsAutoLayoutPresenter),
				typeof(ValueChangeNotifier),
				typeof(AutoDistributionGrid)
			);

			// The lambda is not run here. The builder stores it and invokes it when the designer
			// asks for C1DataGrid metadata, so a failure inside it surfaces at that later point
			// rather than during Register.
			builder.AddCallback(typeof(C1DataGrid), callbackBuilder =>
				{
					// These are type-level attributes for the grid itself. The EditorAttribute
					// passes DataGridEditor as both the editor type and its base editor type. The
					// description comes from LocalizedDescriptionAttribute rather than a plain
					// DescriptionAttribute.
					callbackBuilder.AddCustomAttributes(new EditorAttribute(typeof(DataGridEditor), typeof(DataGridEditor)),
														new LocalizedDescriptionAttribute("C1DataGrid", "Represents VelteNor WPF C1DataGrid control."));

				// These members are hidden from the property grid through the string overload,
				// which names a member by text. A renamed member is therefore not caught by the
				// compiler the way a renamed dependency-property identifier field would be.
				callbackBuilder.AddCustomAttributes("ActualColumns", BrowsableAttribute.No);
				callbackBuilder.AddCustomAttributes("ActualListColumns", BrowsableAttribute.No);
				callbackBuilder.AddCustomAttributes("ActualOrdinaryColumns", BrowsableAttribute.No);
				callbackBuilder.AddCustomAttributes("ActualTheme", BrowsableAttribute.No);
				callbackBuilder.AddCustomAttributes("Rows", BrowsableAttribute.No);
				callbackBuilder.AddCustomAttributes("GroupByColumns", BrowsableAttribute.No);
				// The default type-based templates are hidden here. The non-default
				// TypeBasedCellContentTemplatesProperty is shown in the View category further
				// down, so only the latter is editable in the designer.
				callbackBuilder.AddCustomAttributes(C1DataGrid.DefaultTypeBasedCellContentTemplatesProperty,
					BrowsableAttribute.No);
				// NewItemRow and Splits are hidden by identifier rather than by name. Entries in
				// this callback mix identifiers declared on C1GridFrame with ones declared on
				// C1DataGrid, and a new entry should use whichever class declares the field.
				callbackBuilder.AddCustomAttributes(C1GridFrame.NewItemRowProperty, BrowsableAttribute.No);
				callbackBuilder.AddCustomAttributes(C1DataGrid.SplitsProperty, BrowsableAttribute.No);

				// Theme is tagged with the standard Appearance category name and ordered with
				// CreateBefore(Default), so it is listed ahead of default-ordered properties in
				// that category. Its value is edited inline with ThemesPropertyEditor, registered
				// as a PropertyValueEditor.
				callbackBuilder.AddCustomAttributes(C1DataGrid.ThemeProperty,
					new CategoryTagAttribute(CategoryAttribute.Appearance.Category),
					new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Default)),
					new EditorAttribute(typeof(ThemesPropertyEditor), typeof(PropertyValueEditor)));
				// AvailableThemes shares the Appearance category but gets no order attribute, so
				// it keeps the default position. In that category it therefore follows Theme,
				// which was placed before Default.
				callbackBuilder.AddCustomAttributes(C1DataGrid.AvailableThemesProperty,
					new CategoryTagAttribute(CategoryAttribute.Appearance.Category));

				// Style is explicitly marked visible with both EditorBrowsableState.Always and
				// BrowsableAttribute.Yes. PropertyOrder.Early places it near the top of the View
				// category, and GridStyleEditor serves as its inline editor.
				callbackBuilder.AddCustomAttributes(FrameworkElement.StyleProperty,
					new CategoryTagAttribute("View"),
					new PropertyOrderAttribute(PropertyOrder.Early),
					new EditorBrowsableAttribute(EditorBrowsableState.Always),
					BrowsableAttribute.Yes,
					new EditorAttribute(typeof(GridStyleEditor), typeof(PropertyValueEditor)));

				// ChildGridStyle uses the same View category and GridStyleEditor as Style but has
				// no order attribute. It keeps the default position, so it is listed below Style,
				// which is marked Early.
				callbackBuilder.AddCustomAttributes(C1GridFrame.ChildGridStyleProperty,
				   new CategoryTagAttribute("View"),
				   new EditorAttribute(typeof(GridStyleEditor), typeof(PropertyValueEditor)));

				// common View category properties
				var viewCategoryAfterPropertyOrder = new PropertyOrderAttribute(PropertyOrder.CreateAfter(PropertyOrder.Default));
				// after all View category properties, showhowto: can't use attributes for specifying property order in case 
				// there are two properties with the same name in different dependency objects, e.g. C1DataGrid and C1DataGridView; 
				// those objects have similar set of properties wich regularly appear in the grid because of inheritance; 
				// for objects which inheir the same property, the order must be defined separately for each object
				callbackBuilder.AddCustomAttributes(C1DataGrid.TypeBasedCellContentTemplatesProperty,
					new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				// Each entry in this block, like TypeBasedCellContentTemplates above, reuses the
				// single viewCategoryAfterPropertyOrder instance, so all of them share one
				// position after Default. Traced through the View category: Style (Early) comes
				// first, ChildGridStyle (default) next, then this whole block. Within the block
				// the order attributes are equal, so they do not rank these properties among
				// themselves.
				callbackBuilder.AddCustomAttributes(C1GridFrame.FilterBarVisibilityProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByVisibilityProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderCellHeightProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderCellWidthProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderVisibilityProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				// The block mixes owners. Scrollbar placement and the alignment and wrapping
				// entries use C1DataGrid identifiers, while visibility, size, caption and new-row
				// placement use C1GridFrame identifiers.
				callbackBuilder.AddCustomAttributes(C1DataGrid.HorizontalScrollbarPlacementProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.VerticalScrollbarPlacementProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByCaptionProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupTotalBarVisibilityProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.HeaderCellTextAlignmentProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.HeaderCellTextWrappingProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.ItemCellTextAlignmentProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.ItemCellTextWrappingProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.RowHeaderVisibilityProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarVisibilityProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1GridFrame.NewRowPlacementProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.TotalResultCellTextAlignmentProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);
				callbackBuilder.AddCustomAttributes(C1DataGrid.TotalResultCellTextWrappingProperty, new CategoryTagAttribute("View"), viewCategoryAfterPropertyOrder);

				// From here to the end of the View group, each property is tagged View and marked
				// EditorBrowsableState.Advanced. That keeps these templates, sizes and flags out
				// of the category's basic list and shows them only among its advanced properties.
				// None of them gets an order attribute.
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.AscendingSortIndicatorTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.CellsAutoLayoutPanelTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ColumnFilterCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.CurrentItemIndicatorTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.DescendingSortIndicatorTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.FilterBarContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.FilterBarIndicatorTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.FilterBarTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.FixedNewItemCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.FixedNewItemTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByCellContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByCellsAutoLayoutPanelTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupByTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.GroupStylesProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderCellContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				// The header min sizes are Advanced, whereas HeaderCellHeight and HeaderCellWidth
				// sit in the after-default block above. As a result, the plain header sizes are
				// visible without expanding the advanced part.
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderCellMinHeightProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderCellMinWidthProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.HeaderTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				// The two split-resizer styles and Control.TemplateProperty are the only entries
				// in this advanced block whose identifiers do not come from C1GridFrame.
				callbackBuilder.AddCustomAttributes(C1DataGrid.HorizontalSplitResizerStyleProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellEditContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellMinHeightProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellMinWidthProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellShowContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellHeightProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellWidthProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemChildListsToggleTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemsPanelTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.ListCellsAutoLayoutPanelTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.MoveColumnAfterAdornerTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.MoveColumnBeforeAdornerTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.MoveGroupByColumnAfterAdornerTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.MoveGroupByColumnBeforeAdornerTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.NewItemIndicatorTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.SplitCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				// The four sync-to-header flags are registered as View-Advanced for the grid only;
				// the Column callback below does not list them.
				callbackBuilder.AddCustomAttributes(C1GridFrame.SyncItemCellHeightToHeaderProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.SyncItemCellMinHeightToHeaderProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.SyncItemCellMinWidthToHeaderProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.SyncItemCellWidthToHeaderProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				// Template is the inherited Control.TemplateProperty. It is tagged alongside the
				// grid's own templates, so the control template is edited from the same advanced
				// View list.
				callbackBuilder.AddCustomAttributes(Control.TemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.UniversalItemContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1DataGrid.VerticalSplitResizerStyleProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));

					// advanced templates from extensions:
				callbackBuilder.AddCustomAttributes(C1GridFrame.ItemCellErrorAdornerTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				// The total bar and total result templates continue the same View-Advanced
				// tagging. Ten such extension entries are registered for the grid, and the Column
				// callback registers five of the per-column ones.
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarCellContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarCellsLayoutPanelTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarIndicatorTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalBarTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalResultCellContentTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalResultCellsLayoutPanelTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TotalResultCellTemplateProperty,
					new CategoryTagAttribute("View"),
					new EditorBrowsableAttribute(EditorBrowsableState.Advanced));

					// other categories
				callbackBuilder.AddCustomAttributes(C1GridFrame.AllowHierarchicalDataProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				// Behavior entries set only a category, with no order or visibility attribute, so
				// their position is the designer's default. CategoryAttribute.Behavior.Category
				// supplies the framework's own category text, so these properties join the same
				// Behavior group as built-in ones.
				callbackBuilder.AddCustomAttributes(C1GridFrame.AllowHorizontalColumnSizingProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.AllowHorizontalSplitProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.AllowHorizontalSplitSizingProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1GridFrame.AllowSortProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1GridFrame.AllowVerticalColumnSizingProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.AllowVerticalSplitProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.AllowVerticalSplitSizingProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1GridFrame.AllowColumnMoveProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1GridFrame.AllowDeleteProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.AllowEditProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.AllowGroupByProperty, new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
				// The data-source, column-set and value-handling settings from AutoGenerateColumns
				// through TotalResultCellDisplayFormat all use CategoryAttribute.Data.Category.
				// That is the same category text the framework's own Data attribute carries.
				callbackBuilder.AddCustomAttributes(C1DataGrid.AutoGenerateColumnsProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.ColumnsProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.IncludeListsInOrdinaryColumnsProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.ItemsSourceProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				// SortDescriptions is matched by member name, like the hidden members at the top
				// of this callback.
				callbackBuilder.AddCustomAttributes("SortDescriptions", new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1GridFrame.TitleColumnNameProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.CommitItemCellValueProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.ConvertNullToDBNullProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
				callbackBuilder.AddCustomAttributes(C1DataGrid.TotalResultCellDisplayFormatProperty, new CategoryTagAttribute(CategoryAttribute.Data.Category));
			});

			// Column gets its own callback because these attributes are attached per type. Nothing
			// registered for C1DataGrid carries over to Column, so its View, Advanced, Data and
			// Behavior layout is stated again here for the per-column properties.
			builder.AddCallback(typeof(Column), callbackBuilder =>
				{
					// These general element properties are hidden so the property grid shows only
					// column settings for a Column. Most are given by FrameworkContentElement
					// identifiers, InputScope comes from InputMethod, and CommandBindings and
					// Resources are matched by name.
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.ContextMenuProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.CursorProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.FocusableProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.ForceCursorProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(InputMethod.InputScopeProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.LanguageProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.NameProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.AllowDropProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes("CommandBindings", BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.DataContextProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.FocusVisualStyleProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.IsEnabledProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.OverridesDefaultStyleProperty, BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes("Resources", BrowsableAttribute.No);
					callbackBuilder.AddCustomAttributes(FrameworkContentElement.ToolTipProperty, BrowsableAttribute.No);

					// Per-column ChildGridStyle uses GridStyleEditor, like the grid-level one. The
					// View entries that follow carry only the category, so they are neither
					// ordered nor marked Advanced.
					callbackBuilder.AddCustomAttributes(Column.ChildGridStyleProperty,
						new CategoryTagAttribute("View"), new EditorAttribute(typeof(GridStyleEditor), typeof(PropertyValueEditor)));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellHeightProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellWidthProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.ItemCellShowContentTemplateProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.ItemCellEditContentTemplateProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellTextAlignmentProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellTextWrappingProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.ItemCellTextAlignmentProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.ItemCellTextWrappingProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.TotalResultCellTextAlignmentProperty,
						new CategoryTagAttribute("View"));
					callbackBuilder.AddCustomAttributes(Column.TotalResultCellTextWrappingProperty,
						new CategoryTagAttribute("View"));

					// Advanced properties
					callbackBuilder.AddCustomAttributes(Column.ColumnFilterCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					// The column's templates and cell sizes are View-Advanced, mirroring the
					// grid-level entries of the same names.
					callbackBuilder.AddCustomAttributes(Column.FixedNewItemCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.GroupByCellContentTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.GroupByCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellContentTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellMinHeightProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellMinWidthProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.HeaderCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.ItemCellHeightProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.ItemCellMinHeightProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.ItemCellMinWidthProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.ItemCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.ItemCellWidthProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));

					// advanced templates from extensions:
					callbackBuilder.AddCustomAttributes(Column.ItemCellErrorAdornerTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					// These extension templates for error adornment and totals are again
					// View-Advanced. Bar-level templates such as TotalBarTemplate are registered
					// only for the grid, not here.
					callbackBuilder.AddCustomAttributes(Column.TotalBarCellContentTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.TotalBarCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.TotalResultCellContentTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
					callbackBuilder.AddCustomAttributes(Column.TotalResultCellTemplateProperty,
						new CategoryTagAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));

					// Data category

					callbackBuilder.AddCustomAttributes(Column.CaptionProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					// Naming, typing, filter value, read-only, commit and format settings go to
					// Data. Totals and ItemCellValidators, below, are matched by member name.
					callbackBuilder.AddCustomAttributes(Column.ColumnNameProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes(Column.DataTypeProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes(Column.FilterValueProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes(Column.PropertyNameProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes(Column.ReadOnlyProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes(Column.CommitItemCellValueProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes(Column.FormatProperty,
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes("Totals",
						new CategoryTagAttribute(CategoryAttribute.Data.Category));
					callbackBuilder.AddCustomAttributes("ItemCellValidators",
						new CategoryTagAttribute(CategoryAttribute.Data.Category));

					// Behavior category

					callbackBuilder.AddCustomAttributes(Column.AllowFilterProperty,
						new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
					// Filter, group-by and sort permissions for a single column go to the standard
					// Behavior category.
					callbackBuilder.AddCustomAttributes(Column.AllowGroupByProperty,
						new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
					callbackBuilder.AddCustomAttributes(Column.AllowSortProperty,
						new CategoryTagAttribute(CategoryAttribute.Behavior.Category));
					// Visibility is placed in Appearance rather than Behavior, even though it is
					// registered among the behavior entries.
					callbackBuilder.AddCustomAttributes(Column.VisibilityProperty,
						new CategoryTagAttribute(CategoryAttribute.Appearance.Category));
			});

			// The remaining callbacks each attach only a DescriptionAttribute to a type. Unlike
			// the LocalizedDescriptionAttribute on C1DataGrid, the text here is a literal passed
			// directly.
			builder.AddCallback(typeof(C1CarouselPanel), callbackBuilder =>
				{
					callbackBuilder.AddCustomAttributes(new DescriptionAttribute("Represents a carousel panel."));
				});

			// AutoDistributionGrid also receives ToolboxBrowsableAttribute.No from the HideClasses
			// list, so its metadata ends up carrying both attributes.
			builder.AddCallback(typeof(AutoDistributionGrid),
				callbackBuilder => callbackBuilder.AddCustomAttributes(new DescriptionAttribute("Represents a grid panel that automatically distributes child elements among grid cells.")));

			// This is the non-generic PropertyBridge, a different type from the open
			// PropertyBridge<> hidden above. The description is therefore not attached to the
			// generic definition.
			builder.AddCallback(typeof(PropertyBridge),
				callbackBuilder => callbackBuilder.AddCustomAttributes(new DescriptionAttribute("Represents a class that exposes two dependency properties and keeps their values equal.")));

			// MethodCaller and StairsPanel receive only a description from this method. No toolbox
			// or property-grid attributes are added for them.
			builder.AddCallback(typeof(MethodCaller),
				callbackBuilder => callbackBuilder.AddCustomAttributes(new DescriptionAttribute("Provides an ability to perform a method or a constructor call declaratively.")));

			builder.AddCallback(typeof(StairsPanel),
				callbackBuilder => callbackBuilder.AddCustomAttributes(new DescriptionAttribute("Represents a panel that lays out child elements as stairs.")));

			// CreateTable builds the table from everything added to the builder so far, and
			// AddAttributeTable hands it to the designer's metadata store. Anything added to the
			// builder after this line would not be part of the registered table. If an exception
			// occurs earlier in Register, this line is not reached and none of the entries above
			// are registered.
			MetadataStore.AddAttributeTable(builder.CreateTable());
		}

		/// <summary>
		/// Adds ToolboxBrowsableAttribute.No as a type-level attribute for each type given,
		/// directly rather than through a callback. An empty array adds nothing, and a type listed
		/// twice simply receives the attribute twice. The params signature lets Register pass its
		/// type list inline.
		/// </summary>
		private void HideClasses(AttributeTableBuilder builder, params Type[] types)
		{
			foreach (Type type in types)
			{
				builder.AddCustomAttributes(type, ToolboxBrowsableAttribute.No);
			}
		}
	}
}
