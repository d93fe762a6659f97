/*
 * Declares an empty ObservableObject view model with no members of its own.
 */
using MicroMvvm;

namespace PublicSpeakerSharing
{
  sealed class PlaceholderViewModel2 : ObservableObject
  {
  }
}
