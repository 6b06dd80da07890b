/*
 * Exposes one static ItemDataBaseList reference, whose lookups return item copies.
 */
using UnityEngine;

public class CreateItemDatabase {

	public static ItemDataBaseList asset;
}
