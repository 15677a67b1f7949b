/*
 * Enumerates the kinds a declared data type can take, from JavaScript primitives and literal
 * values through DOM, jQuery and library objects to expression and composite forms such as Union.
 * ExportHelper compares a DataType's Type against these members, and String decides whether an
 * enum value gets quoted.
 */
using System;

using DevExtreme.Infrastructure;

namespace DevExtreme.Declarations {
    public enum DataTypeName {
        /// <summary>
        /// Unknown is fixed at zero, so an unset or default value reads as Unknown. Each later
        /// member takes the next integer in order, so inserting or reordering members renumbers the
        /// ones after it.
        /// </summary>
        Unknown = 0,
        Null,
        Void,
        Undefined,
        True,
        False,
        Array,
        Boolean,
        Date,
        Number,
        Object,
        String,
        Any,
        Function,
        This,
        MemberRef,
        InlineObject,
        GenericArgument,
        ClassEventType,
        EventType,
        Promise,
        Element,
        Window,
        File,
        RegExp,
        Error,
        Blob,
        XMLHttpRequest,
        jQuery,
        jQueryEvent,
        SVGElement,
        SVGGElement,
        HTMLCanvasElement,
        HTMLElement,
        Getter,
        SelectExpression,
        FilterExpression,
        SortExpression,
        GroupExpression,
        /// <summary>
        /// Names the generators map on their own; no built-in instance stands for them.
        /// </summary>
        Selector,
        EventNamespace,
        Buttons,
        PlainEventString,
        Dictionary,
        Locale,
        DevExpressValidationEngineStatic,
        Moment,
        JQuerySelector,
        Predicate,
        ButtonItem,
        Collection,
        ColumnHeaderFilter,
        Statecollection,
        ToolbarItem,
        GridColumn,
        TabPanelItem,
        HammerManager,
        HammerInstance,
        HammerTap,
        HighlightPalette,
        HighlightPaletteFunction,
        Palette,
        Style,
        CssObject,
        Union,
        StringOrFunction
    }
}
