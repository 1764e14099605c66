/*
 * Holds the version, flag and maintenance values sent by the server; each starts at zero or false
 * until TennisConfig fills it.
 */
using UnityEngine;

public class ServerConfig {
	public float AV;
	public float IV;
	public bool AFDNV;
	public bool IFDNV;
	public bool m_Mode;
	public int removeAfter;

	public ServerConfig () {
		AV = 0;
		IV = 0;
		AFDNV = false;
		IFDNV = false;
		m_Mode = false;
		removeAfter = 0;
	}
}
