/**
* @name Widget
* @module ui/widget
* @export default
* @namespace DevExpress.ui
* @hidden
*/
var Widget = function() {};

/**
* @name WidgetOptions
* @hidden
*/
var widgetOptions = {
    /**
    * @name WidgetOptions.disabled
    * @type boolean
    * @default false
    */
    disabled: false,
    /**
    * @name WidgetOptions.width
    * @type number|string|function
    * @type_function_return number|string
    * @default undefined
    */
    width: undefined
};

/**
* @name Widget.focus
* @publicName focus()
*/
Widget.prototype.focus = function() {};

/**
* @name template
* @type String|function|Element|jQuery
*/
