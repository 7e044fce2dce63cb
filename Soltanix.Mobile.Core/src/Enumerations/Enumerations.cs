/*
 * Enumerations shared by the models, the repositories and the views. Every member has an explicit
 * value, so inserting or reordering members leaves the existing numbers unchanged. Most enums
 * count up from 0. MailType skips numbers, and MediaPool starts at 1.
 */
namespace Soltanix.Mobile.Core.Enumerations
{
    public enum AspectRatio
    {
        Ratio4to3 = 0,
        Ratio16to9 = 1,
    }

    public enum CompositionStatus
    {
        Created = 0,
        Saved = 1,
        Temporary = 2,
        Buyed = 3,
        Deleted = 4,
        Recieved = 5,
    }

    public enum FeedFilterType
    {
        Friends = 0,
        Popular = 1,
        TopRated = 2,
        Mostrecent = 3,
    }

    public enum LoginRegisterState
    {
        Login = 0,
        Register = 1,
    }

    /// <summary>
    /// The values 1 to 6 and 14 are unassigned; casting one of those ints to MailType gives an
    /// unnamed value rather than an error.
    /// </summary>
    public enum MailType
    {
        Unknown = 0,
        PasswordReset = 7,
        Others = 8,
        ShakeFinished = 9,
        SubscriptionSigned = 10,
        SendShake = 11,
        Welcome = 12,
        WelcomeLocation = 13,
        Invitation = 15,
        Comment = 16,
        Like = 17,
        NewFriend = 18,
        NewFollower = 19,
        InvitationAccepted = 20,
        TermsRequest = 21,
        PrivacyRequest = 22,
        Suggestion = 23,
        FacebookFriendRegistered = 24,
    }

    /// <summary>
    /// Numbering starts at 1, so default(MediaPool), which is 0, is not a named member.
    /// </summary>
    public enum MediaPool
    {
        MediaCenter = 1,
        Private = 2,
        Facebook = 3,
        Youtube = 4,
        Dawawas = 5,
        Microsoft = 6,
        Dropbox = 7,
        Instagram = 8,
    }

    /// <summary>
    /// This is the type used by IContentItem.MediaType, by IMediathekRepository.GetContent and by
    /// the IUploadRepository.Upload overloads.
    /// </summary>
    public enum MediaType
    {
        Text = 0,
        Video = 1,
        Music = 2,
        Speech = 3,
        Picture = 4,
        Sound = 5,
        Document = 6,
        Composition = 7,
        Earbook = 8,
        AlphaChannel = 9,
    }

    public enum PrivacyType
    {
        Private = 0,
        Recipients = 1,
        Friends = 2,
        Follower = 3,
        Public = 4,
    }

    public enum SerachResultType
    {
        Composition = 0,
        User = 1,
    }

    public enum SoltanixRatingState
    {
        Open = 0,
        Done = 1,
        Denied = 2,
        Requested = 3,
    }

    public enum ShareMode
    {
        Soltanix = 0,
        Mail = 1,
        Facebook = 2,
        Youtube = 3,
        Twitter = 4,
    }

    /// <summary>
    /// None is 0 and so is the default value, which matches the default filterType of
    /// IUploadRepository.UploadVideo.
    /// </summary>
    public enum VideoFilterType
    {
        None = 0,
        Blur = 1,
        Cartoon = 2,
        Emboss = 3,
        EpicBlue = 4,
        EpicGreen = 5,
        EpicRed = 6,
        Lomo = 7,
        MagicEdgePen = 8,
        Mirror = 9,
        NightVision = 10,
        Stamp = 11,
        Sunset = 12,
        XRay = 13,
        Watercolor = 14,
        WarpProfessor = 15,
        WarpAlien = 16,
        WarpBigNose = 17,
        WarpMeUP = 18,
        Sketch = 19,
        Grayscale = 20,
        Documentary = 21,
        Sepia = 22,
        Vignette = 23,
        Grain = 24,
        Negative = 25,
    }

    public enum VoiceTypes
    {
        Male = 0,
        Female = 1,
    }
}
