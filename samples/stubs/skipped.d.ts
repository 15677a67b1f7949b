export interface dxSampleBoxOptions {
    /**
     * @docid
     * @public
     */
    /** [descr:dxSampleBoxOptions.text] */
    text?: string;
    /**
     * [descr:dxSampleBoxOptions.caption]
     * @deprecated [depNote:dxSampleBoxOptions.caption]
     */
    caption?: string;
    /** [descr:dxSampleBoxOptions.unknown] */
    unknown?: string;
}
