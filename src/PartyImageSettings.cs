/*
 * Serializable fields pairing an image service with three hero bone animations.
 */
using System;
using SmoothMoves;

[Serializable]
public class PartyImageSettings
{
	public ServiceImageCreation imageService;
	public BoneAnimation heroKnight;
	public BoneAnimation heroArcher;
	public BoneAnimation heroWizard;
}
