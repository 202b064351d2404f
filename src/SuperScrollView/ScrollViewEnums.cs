/*
 * Declares enumerations for scroll view grid and list layout, corner indexing, loading tip states,
 * message kinds and snap states; the file holds no logic.
 */
using UnityEngine;

namespace SuperScrollView
{
    public enum GridFixedType
    {
        ColumnCountFixed,
        RowCountFixed,
    }

    public enum ListItemArrangeType
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft,
    }
    public enum GridItemArrangeType
    {
        TopLeftToBottomRight,
        BottomLeftToTopRight,
        TopRightToBottomLeft,
        BottomRightToTopLeft,
    }

    /// <summary>
    /// The explicit values 0 to 3 match the order in which Unity's RectTransform.GetWorldCorners
    /// fills its four corners.
    /// </summary>
    public enum ItemCornerEnum
    {
        LeftBottom = 0,
        LeftTop = 1,
        RightTop = 2,
        RightBottom = 3,
    }

    public enum LoadingTipStatus
    { 
        None,
        WaitContinureDrag,
        WaitRelease,
        WaitLoad,
        Loaded
    }

    public enum MsgTypeEnum
    {
        Str,
        Picture,
        /// <summary>
        /// Count takes the value 2, the number of members declared before it.
        /// </summary>
        Count,
    }

    public enum SnapStatus
    {
        NoTargetSet,
        TargetHasSet,
        SnapMoving,
        SnapMoveFinish
    }
}
