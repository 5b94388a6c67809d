/*
 * Defines which photo attribute names the file (None turns renaming off in Camera.take_picture),
 * and the states a photo's cloud upload passes through.
 */
namespace MidaDor
{
    public enum UniqueIdEnum
    {

        None,
        Memo01,
        Memo02,
        Memo03,
        Memo04,
        Memo05,
        Memo06,
        Memo07,
        Memo08,
        Memo09,
        Memo10,
        Memo11,
        Memo12,
        Memo13,
        Memo14,
        Memo15,
        Memo16,
        Memo17,
        Memo18,
        Memo19,
        Memo20,
        Memo21,
        Memo22,
        Memo23,
        Memo24,
        Memo25,
        Memo26,
        Memo27,
        Memo28,
        Memo29,
        Memo30,
        Memo31,
        Memo32,
        Memo33,
        Memo34,
        Memo35,
        Memo36,
        Memo37,
        Memo38,
        Memo39,
        Memo40,
        Title,
        Subject,
        Comment,
        Description

    };

    public enum CloudStates
    {
        /// <summary>
        /// A new photo gets Queued when it is taken with DropBox auto-send and a logged-in session;
        /// otherwise it keeps the default state, None.
        /// </summary>
        None,
        Queued,
        Uploading,
        Uploaded,
        Error,
        Paused
    }

}
