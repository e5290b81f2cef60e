/*
 * Extracts each entry of a password-protected zip under dir, creating missing parent folders.
 * After each entry it calls progress with the running count and the total number of entries,
 * folders included, so three entries give (1,3), (2,3) and (3,3).
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace CLeopardZip {
	public static class ZipHelper {
		//解压带密码的zip到目录，每解压一项回调 progress(已完成数, 总数)
		public static void UnZip(Stream stream, string dir, string password, Action<long, long> progress = null){
			using(ZipFile zip = new ZipFile(stream)){
				zip.Password = password;
				long done = 0;
				foreach(ZipEntry entry in zip){
					string path = Path.Combine(dir, entry.Name);
					if(entry.IsDirectory){
						Directory.CreateDirectory(path);
					}else{
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						using(Stream input = zip.GetInputStream(entry))
						using(FileStream output = File.Create(path)){
							input.CopyTo(output);
						}
					}
					done++;
					if(progress != null){
						progress(done, zip.Count);
					}
				}
			}
		}
	}
}
