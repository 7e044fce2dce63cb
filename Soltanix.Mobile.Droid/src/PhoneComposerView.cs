/*
 * Plays a list of source videos in a VideoView while a GLSurfaceView shows one still frame of the
 * first video, with an optional Android media effect applied. The view model drives playback,
 * loading and mute through bindings set up on resume. The video view's completion handler walks
 * the file list and feeds IsPlaying back through the view model. Tagged views call ChoseFilter,
 * which stores a filter name and asks the GL view to redraw. Each redraw builds the GL objects on
 * first use, rebuilds the chosen effect into a second texture and draws the texture that matches
 * the filter.
 */
using Android.App;
using Android.Content.PM;
using Android.Media;
using Android.Media.Effect;
using Android.Opengl;
using Android.OS;
using Android.Widget;
using Chance.MvvmCross.Plugins.UserInteraction;
using Common.Core.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Messenger;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Droid.Utils;
using Soltanix.Mobile.Droid.Views;
using DialogInterface = Android.Content.DialogInterface;

// ReSharper disable InconsistentNaming

namespace Soltanix.Mobile.Droid
{
  /// <summary>
  /// Locked to landscape; NoHistory drops the activity from the back stack once the user leaves it.
  /// </summary>
  [Activity(
    Label = "soltanix",
    ScreenOrientation = ScreenOrientation.Landscape,
    NoHistory = true
  )]
  public class PhoneComposerView : SoltanixBaseView<PhoneComposerViewModel>,
    MediaPlayer.IOnErrorListener,
    MediaPlayer.IOnPreparedListener,
    GLSurfaceView.IRenderer
  {
    private readonly IMvxMessenger _messenger;
    /// <summary>
    /// Two GL texture names: index 0 holds the source frame and index 1 receives the effect output.
    /// RenderResult picks between them by filter name.
    /// </summary>
    private readonly int[] _textures = new int[2];
    private MvxSubscriptionToken _soundToken;
    private VideoView _videoView;
    private MediaPlayer _videoViewMediaPlayer;
    private MediaPlayer _soundPlayer;
    private ContentItemViewModel _playingItem;
    private GLSurfaceView _effectView;

    /// <summary>
    /// Set on the first OnDrawFrame, after the effect context, renderer and source texture exist,
    /// so that setup runs once on the GL thread.
    /// </summary>
    private bool _isInitialised;
    private EffectContext _effectContext;
    private TextureRenderer _textureRenderer;

    /// <summary>
    /// Size of the frame loaded in LoadTextures; ApplyEffect passes it to the effect as the texture
    /// size.
    /// </summary>
    private int _imageWidth;
    private int _imageHeight;

    private Effect _effect;

    private bool _isPlaying;
    private bool _isLoading;
    /// <summary>
    /// Filter name matched case-sensitively in InitialiseEffect; the literal "None" means the
    /// source texture is drawn unchanged.
    /// </summary>
    private string _videoFilterEffect = "None";
    private bool _muteAudioTracks;

    public PhoneComposerView()
    {
      _messenger = Mvx.Resolve<IMvxMessenger>();
    }

    /// <summary>
    /// Needs ViewModel.OriginalVideoFiles to hold at least one path, since index 0 is read with no
    /// check.
    /// </summary>
    protected void SetupViews()
    {
      _videoView = FindViewById<VideoView>(Resource.Id.video_view);
      _videoView.SetOnErrorListener(this);
      _videoView.SetOnPreparedListener(this);

      // videoIndex is captured by the completion lambda, so it persists across completions as the
      // current file position.
      int videoIndex = 0;
      int numberOfVideos = ViewModel.OriginalVideoFiles.Count;

      _videoView.SetVideoPath(ViewModel.OriginalVideoFiles[videoIndex]);
      _videoView.SeekTo(100);
      // Example with three files: completions move the index from 0 to 1 and from 1 to 2 and
      // resume playback. The next one goes to 3, wraps to 0, loads the first file again and leaves
      // IsPlaying false, so the list plays once and stops. Setting ViewModel.IsPlaying false and
      // then true reaches this view's IsPlaying through the binding, which pauses and then starts
      // the new file.
      _videoView.Completion += (sender, e) =>
      {
        ViewModel.IsPlaying = false;
        videoIndex++;
        if (videoIndex >= numberOfVideos) videoIndex = 0;

        _videoView.SetVideoPath(ViewModel.OriginalVideoFiles[videoIndex]);
        if (videoIndex != 0)
        {
          ViewModel.IsPlaying = true;
        }
      };

      _effectView = FindViewById<GLSurfaceView>(Resource.Id.effectsview);
      // The GLES20 calls used by the renderer and the effects need an OpenGL ES 2 context, so the
      // version is set before the renderer.
      _effectView.SetEGLContextClientVersion(2);
      _effectView.SetRenderer(this);
      // WhenDirty draws only on RequestRender, so a frame is drawn here and again each time
      // ChoseFilter picks a filter.
      _effectView.RenderMode = Rendermode.WhenDirty;
      _effectView.RequestRender();
    }

    private void SetupBindings()
    {
      // Each binding pushes a view model property into the same-named property here. The setters
      // ignore repeated values, so applying the bindings again on each resume does not restart
      // playback.
      var set = this.CreateBindingSet<PhoneComposerView, PhoneComposerViewModel>();
      set.Bind(this).For(t => t.IsLoading).To(vm => vm.IsLoading);
      set.Bind(this).For(t => t.IsPlaying).To(vm => vm.IsPlaying);
      set.Bind(this).For(t => t.MuteAudioTracks).To(vm => vm.MuteAudioTracks);
      set.Apply();
    }
    #region Video Player Properties & Code

    public bool IsPlaying
    {
      get { return _isPlaying; }
      set
      {
        if (_isPlaying == value)
          return;

        // The early return means value differs from _isPlaying here: true starts the video, false
        // pauses it.
        if (!_isPlaying)
        {
          _videoView.Start();
        }
        else
        {
          _videoView.Pause();
        }

        _isPlaying = value;
      }
    }

    public bool IsLoading
    {
      get { return _isLoading; }
      set
      {
        if (_isLoading == value)
          return;
        _isLoading = value;
      }
    }

    /// <summary>
    /// Not bound in SetupBindings; set from ChoseFilter. It copies the name to the view model and
    /// seeks the video back to 100 ms.
    /// </summary>
    public string VideoFilterEffect
    {
      get { return _videoFilterEffect; }
      set
      {
        if (value == _videoFilterEffect)
          return;

        _videoFilterEffect = value;
        ViewModel.VideoFilterEffect = value;
        _videoView.SeekTo(100);
      }
    }

    /// <summary>
    /// Before the player is prepared the value is only stored; OnPrepared applies it once the
    /// MediaPlayer exists.
    /// </summary>
    public bool MuteAudioTracks
    {
      get { return _muteAudioTracks; }
      set
      {
        if (value == _muteAudioTracks)
          return;

        _muteAudioTracks = value;
        ToggleMuteAudioTracks();
      }
    }

    #endregion
    #region [GL Render] - Code Used to Draw Video with GL

    /// <summary>
    /// Created on first access, so OnSurfaceChanged and OnDrawFrame share one instance whichever of
    /// them runs first.
    /// </summary>
    private TextureRenderer Renderer
    {
      get { return _textureRenderer ?? (_textureRenderer = new TextureRenderer()); }
    }

    /// <summary>
    /// Must run on the GL thread with a current context. Only texture 0 gets image data; texture 1
    /// is left for ApplyEffect to write into.
    /// </summary>
    private void LoadTextures()
    {
      GLES20.GlGenTextures(2, _textures, 0);

      MediaMetadataRetriever retriever = new MediaMetadataRetriever();
      // The still frame always comes from the first file, so the effect preview does not follow
      // the video that is playing.
      retriever.SetDataSource(ViewModel.OriginalVideoFiles[0]);
      var image = retriever.GetFrameAtTime();

      if (retriever != null)
        retriever.Release();

      _imageWidth = image.Width;
      _imageHeight = image.Height;
      // Passes the source size to the renderer, which gets the view size separately in
      // OnSurfaceChanged.
      Renderer.UpdateTextureSize(_imageWidth, _imageHeight);
      GLES20.GlBindTexture(GLES20.GlTexture2d, _textures[0]);
      GLUtils.TexImage2D(GLES20.GlTexture2d, 0, image, 0);
      GLToolbox.InitTexParams();
    }

    #endregion
    #region [VideoView] Methods

    private void ToggleMuteAudioTracks()
    {
      if (_videoViewMediaPlayer == null)
        return;

      // Volume is set per channel in the 0 to 1 range: 0,0 silences both channels and 1,1 restores
      // full level.
      if (MuteAudioTracks)
      {
        _videoViewMediaPlayer.SetVolume(0, 0);
      }
      else
      {
        _videoViewMediaPlayer.SetVolume(1f, 1f);
      }
    }

    #endregion

    #region GL SurfaceView Renderer Methods

    public void OnPrepared(MediaPlayer mp)
    {
      // This is where we call methods that need to manipulate
      // the video view media player. We do it in this event method,
      // because we can only manipulate the video media player
      // after it has been prepared.

      _videoViewMediaPlayer = mp;
      // Applies any mute state set before preparation. Loading a new path prepares the player
      // again, so the state is applied to each file.
      ToggleMuteAudioTracks();
    }

    public void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl)
    {
      // Initialse Effects
      if (!_isInitialised)
      {
        // The effect context is tied to the GL context current on this renderer thread.
        _effectContext = EffectContext.CreateWithCurrentGlContext();

        Renderer.Init();
        LoadTextures();

        _isInitialised = true;
      }

      // Apply Effects (if any).
      if (VideoFilterEffect != "None")
      {
        // While a filter is set, the effect is released and rebuilt on every draw before it is
        // applied.
        InitialiseEffect();
        ApplyEffect();
      }

      // Draw Texture
      RenderResult();
    }

    public void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height)
    {
      if (Renderer != null)
        Renderer.UpdateViewSize(width, height);
    }

    public void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config)
    {
    }

    #region GL Effect

    /// <summary>
    /// Example: with "Sepia", texture 1 (the effect output) is drawn; with "None", the unfiltered
    /// texture 0 is drawn.
    /// </summary>
    private void RenderResult()
    {
      if (VideoFilterEffect != "None")
      {
        Renderer.RenderTexture(_textures[1]);
      }
      else
      {
        Renderer.RenderTexture(_textures[0]);
      }
    }

    private void ApplyEffect()
    {
      // Reads texture 0 at the stored frame size and writes the result into texture 1.
      _effect.Apply(_textures[0], _imageWidth, _imageHeight, _textures[1]);
    }

    /// <summary>
    /// Export exposes the method to Java under this name, so a layout click attribute can call it.
    /// The clicked view's Tag must hold a filter name; a null Tag throws on ToString.
    /// </summary>
    [Java.Interop.Export("ChoseFilter")]
    public void ChoseFilter(Android.Views.View v)
    {
      VideoFilterEffect = v.Tag.ToString();
      _effectView.RequestRender();
    }

    #endregion
    #region Effect Methods

    /// <summary>
    /// Releases the previous effect before replacing it. Names match case-sensitively, so any
    /// unlisted name, such as "sepia" in lower case, gets the default fisheye effect.
    /// </summary>
    private void InitialiseEffect()
    {
      EffectFactory effectFactory = _effectContext.Factory;
      if (_effect != null)
        _effect.Release();

      switch (VideoFilterEffect)
      {
        case "None":
          break;
        case "autofix":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.AutoFixEffect");
          _effect.SetParameter("scale", 0.5f);
          break;
        case "blackwhite":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.BlackWhiteEffect");
          _effect.SetParameter("black", .1f);
          _effect.SetParameter("white", .7f);
          break;
        case "brightness":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.BrightnessEffect");
          _effect.SetParameter("brightness", 2f);
          break;
        // The name "Emboss" selects the contrast effect at 1.4.
        case "Emboss":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.ContrastEffect");
          _effect.SetParameter("contrast", 1.4f);
          break;
        case "crossprocess":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.CrossProcessEffect");
          break;
        case "Documentary":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.DocumentaryEffect");
          break;
        case "filllight":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.FillLightEffect");
          _effect.SetParameter("strength", .8f);
          break;
        case "fisheye":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.FisheyeEffect");
          _effect.SetParameter("scale", .5f);                
          break;
        case "flipvertical":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.FlipEffect");
          _effect.SetParameter("vertical", true);
          break;
        case "fliphorizontal":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.FlipEffect");
          _effect.SetParameter("horizontal", true);
          break;
        case "Grain":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.GrainEffect");
          _effect.SetParameter("strength", 1.0f);
          break;
        case "Grayscale":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.GrayscaleEffect");
          break;
        case "Lomo":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.LomoishEffect");
          break;
        case "Negative":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.NegativeEffect");
          break;
        case "Cartoon":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.PosterizeEffect");
          break;
        case "rotate":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.RotateEffect");
          _effect.SetParameter("angle", 180);
          break;
        case "saturate":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.SaturateEffect");
          _effect.SetParameter("scale", .5f);
          break;
        case "Sepia":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.SepiaEffect");
          break;
        case "sharpen":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.SharpenEffect");
          break;
        case "Sunset":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.ColorTemperatureEffect");
          _effect.SetParameter("scale", 1f);
          break;
        case "Vignette":
          _effect = effectFactory.CreateEffect("android.media.effect.effects.VignetteEffect");
          _effect.SetParameter("scale", .5f);
          break;
        default:
          _effect = effectFactory.CreateEffect("android.media.effect.effects.FisheyeEffect");
          _effect.SetParameter("scale", .5f);
          break;    
      }
    }

    #endregion

    #endregion

    #region MediaPlayer.IOnErrorListener implementation

    /// <summary>
    /// Returning false reports the error as not handled here, leaving it to the media player's own
    /// error handling.
    /// </summary>
    public bool OnError(MediaPlayer mp, MediaError what, int extra)
    {
      return false;
    }

    #endregion

    #region On Back Pressed

    /// <summary>
    /// Base is not called, so the back key does not finish the activity here; the view model's
    /// cancel command decides what happens.
    /// </summary>
    public override void OnBackPressed()
    {
      ViewModel.CancelCommand.Execute(null);
    }

    #endregion

    #region Life Cycle Events

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
    }

    protected override void OnResume()
    {
      base.OnResume();
      // The views are set up once, as the surface view takes its renderer and the video view its
      // completion handler only once; the bindings are set up on every resume.
      if (_videoView == null)
        SetupViews();
      SetupBindings();
      // The sound player exists only between resume and pause; OnPause releases it.
      _soundPlayer = new MediaPlayer();
    }

    protected override void OnPause()
    {
      base.OnPause();

      _soundPlayer.Release();
      // The field is cleared so that nothing keeps the released player.
      _soundPlayer = null;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
    }

    #endregion
  }
}
