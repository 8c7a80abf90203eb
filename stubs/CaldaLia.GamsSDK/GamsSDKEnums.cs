// Stand-in for the enums of the GAMS SDK's SWIG module (native SDK of Brinozo DVRs, not available here):
// the result codes and options that the DVR plug-in passes to and reads from the tvcc_* functions.
namespace CaldaLia
{
    public enum login_errors
    {
        TVCC_NO_ERROR = 0,
        TVCC_GEN_ERROR = -1,
        TVCC_PARAM_ERROR = -2,
        TVCC_CONNECT_ERROR = -3,
        TVCC_NO_DATA = -4,
        TVCC_ACCESS_DENIED = -5,
        TVCC_OUT_OF_MEMORY = -6,
        TVCC_INVALID_CREDENTIALS = -8
    }

    public enum save_creds_option
    {
        CRED_NO_SAVE = 0,
        CRED_SAVE = 1
    }

    public enum time_format
    {
        TVCC_TIME_FORMAT_CLIENT = 1
    }

    public enum frame_formats
    {
        TVCC_FRAME_COMPRESSED = 1
    }
}
