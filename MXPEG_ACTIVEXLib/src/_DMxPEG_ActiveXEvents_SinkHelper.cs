/*
 * Receives calls on the _DMxPEG_ActiveXEvents interface and forwards each one to a matching public
 * delegate field, passing the arguments through unchanged. Code in the same assembly creates the
 * helper, and code with access assigns the fields. Each event method checks only its own field, so
 * handlers can be wired one at a time and in any order.
 */
namespace MXPEG_ACTIVEXLib
{
 /// <summary>
 /// With ClassInterfaceType.None, COM callers see only the implemented event interface and no
 /// generated class interface; FHidden keeps the type out of type-library browsers.
 /// </summary>
 [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
 [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
 public sealed class _DMxPEG_ActiveXEvents_SinkHelper : _DMxPEG_ActiveXEvents
 {
 /// <summary>
 /// Each field holds at most one delegate reference (possibly multicast); a null field means that
 /// event is ignored.
 /// </summary>
 public _DMxPEG_ActiveXEvents_ResChangedEventHandler m_ResChangedDelegate;
 public _DMxPEG_ActiveXEvents_FinishedFrameEventHandler m_FinishedFrameDelegate;
 public _DMxPEG_ActiveXEvents_ConnectedEventHandler m_ConnectedDelegate;
 public _DMxPEG_ActiveXEvents_ConnectionLostEventHandler m_ConnectionLostDelegate;
 public _DMxPEG_ActiveXEvents_CliploadedEventHandler m_CliploadedDelegate;
 public _DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler m_ClipBorderReachedDelegate;
 public _DMxPEG_ActiveXEvents_FocusLostEventHandler m_FocusLostDelegate;
 public _DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler m_AudioStatusChangedDelegate;
 public _DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler m_AudioStatusContextChangedDelegate;
 public _DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler m_MouseBtnLDownDelegate;
 public _DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler m_MouseBtnRDownDelegate;
 public _DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler m_MouseBtnMDownDelegate;
 public _DMxPEG_ActiveXEvents_CameraEventEventHandler m_CameraEventDelegate;

 /// <summary>
 /// Starts at 0 in the constructor and is not read anywhere in this class.
 /// </summary>
 public int m_dwCookie;

 /// <summary>
 /// The null check makes an unassigned event a silent no-op instead of a NullReferenceException;
 /// every other event method follows the same pattern.
 /// </summary>
 public void ResChanged(short a, short b)
 {
  if (this.m_ResChangedDelegate != null)
   this.m_ResChangedDelegate(a, b);
 }

 public void FinishedFrame(int a, int b)
 {
  if (this.m_FinishedFrameDelegate != null)
   this.m_FinishedFrameDelegate(a, b);
 }

 public void Connected()
 {
  if (this.m_ConnectedDelegate != null)
   this.m_ConnectedDelegate();
 }

 public void ConnectionLost()
 {
  if (this.m_ConnectionLostDelegate != null)
   this.m_ConnectionLostDelegate();
 }

 public void Cliploaded(short a, short b)
 {
  if (this.m_CliploadedDelegate != null)
   this.m_CliploadedDelegate(a, b);
 }

 public void ClipBorderReached(int a, int b)
 {
  if (this.m_ClipBorderReachedDelegate != null)
   this.m_ClipBorderReachedDelegate(a, b);
 }

 public void FocusLost()
 {
  if (this.m_FocusLostDelegate != null)
   this.m_FocusLostDelegate();
 }

 public void AudioStatusChanged(short a)
 {
  if (this.m_AudioStatusChangedDelegate != null)
   this.m_AudioStatusChangedDelegate(a);
 }

 public void AudioStatusContextChanged(int a)
 {
  if (this.m_AudioStatusContextChangedDelegate != null)
   this.m_AudioStatusContextChangedDelegate(a);
 }

 /// <summary>
 /// The three integers reach the handler in their received order, with no conversion or validation.
 /// </summary>
 public void MouseBtnLDown(int a, int b, int c)
 {
  if (this.m_MouseBtnLDownDelegate != null)
   this.m_MouseBtnLDownDelegate(a, b, c);
 }

 public void MouseBtnRDown(int a, int b, int c)
 {
  if (this.m_MouseBtnRDownDelegate != null)
   this.m_MouseBtnRDownDelegate(a, b, c);
 }

 public void MouseBtnMDown(int a, int b, int c)
 {
  if (this.m_MouseBtnMDownDelegate != null)
   this.m_MouseBtnMDownDelegate(a, b, c);
 }

 public void CameraEvent()
 {
  if (this.m_CameraEventDelegate != null)
   this.m_CameraEventDelegate();
 }

 /// <summary>
 /// Being internal, only this assembly can construct the helper; it starts with every handler
 /// cleared, so no event reaches user code until a field is assigned.
 /// </summary>
 internal _DMxPEG_ActiveXEvents_SinkHelper()
 {
  this.m_dwCookie = 0;
  this.m_ResChangedDelegate = null;
  this.m_FinishedFrameDelegate = null;
  this.m_ConnectedDelegate = null;
  this.m_ConnectionLostDelegate = null;
  this.m_CliploadedDelegate = null;
  this.m_ClipBorderReachedDelegate = null;
  this.m_FocusLostDelegate = null;
  this.m_AudioStatusChangedDelegate = null;
  this.m_AudioStatusContextChangedDelegate = null;
  this.m_MouseBtnLDownDelegate = null;
  this.m_MouseBtnRDownDelegate = null;
  this.m_MouseBtnMDownDelegate = null;
  this.m_CameraEventDelegate = null;
 }
 }
}
