/**
* @name dxSampleBox
* @inherits Widget
* @module ui/sample_box
* @export default
* @namespace DevExpress.ui
* @wrappable
* @isEditor
*/
var SampleBox = function() {};

/**
* @name dxSampleBoxOptions
* @type object
*/
var sampleBoxOptions = {
    /**
    * @name dxSampleBoxOptions.text
    * @type string
    * @default ""
    */
    text: "",
    /**
    * @name dxSampleBoxOptions.mode
    * @type Enums.SampleMode
    * @default 'text'
    * @default 'search' &for(desktop)
    */
    mode: 'text',
    /**
    * @name dxSampleBoxOptions.buttons
    * @type Array<dxSampleBoxButton>
    */
    buttons: undefined,
    /**
    * @name dxSampleBoxOptions.label
    * @type object
    */
    label: {
        /**
        * @name dxSampleBoxOptions.label.visible
        * @type boolean
        * @default true
        */
        visible: true
    },
    /**
    * @name dxSampleBoxOptions.caption
    * @type string
    * @deprecated dxSampleBoxOptions.text
    */
    caption: undefined,
    /**
    * @name dxSampleBoxOptions.title
    * @type string
    * @deprecated {dxSampleBoxOptions.text}
    */
    title: undefined,
    /**
    * @name dxSampleBoxOptions.onValueChanged
    * @type function(e)
    * @type_function_param1 e:object
    * @type_function_param1_field1 value:string
    * @type_function_param1_field2 previousValue:string
    * @action
    */
    onValueChanged: null,
    /**
    * @name dxSampleBoxOptions.itemTemplate
    * @type template
    * @default "item"
    */
    itemTemplate: "item",
    /**
    * @name dxSampleBoxOptions.onOpened
    * @type eventType
    * @type_function_param1 e:object
    */
    onOpened: null
};

/**
* @name dxSampleBox.reset
* @publicName reset(value)
* @param1 value:string
* @return this
*/
SampleBox.prototype.reset = function(value) {};

/**
* @name dxSampleBoxButton
* @type object
*/

/**
* @name dxSampleBoxButton.name
* @type string
*/

/**
* @name SampleMode
* @typedef {string} Enums.SampleMode
* @enum {'text'|'search'|'password'}
*/
