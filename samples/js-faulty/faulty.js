/**
* @name dxFaultyOptions
* @type object
*/
var faultyOptions = {
    /**
    * @name dxFaultyOptions.value
    * @type Mystery
    */
    value: null
};
