#!/bin/bash
# Test servers for 038_DnFTPExportTarget on 127.0.0.1: FTP and explicit FTPS (vsftpd, ports 21 and 2121, self-signed
# certificate), SFTP (sshd, port 2222) and
# SMTP (aiosmtpd, port 2525, mails kept in the maildir /tmp/pass038-mail), with the test user pass038.
# Installs the Debian packages when missing; starting again is harmless (a server already listening is kept).
set -e
user=pass038
password=pass038pw
missing=""
for p in vsftpd openssh-server python3-aiosmtpd; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $missing >/dev/null
fi
listening() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }

id "$user" >/dev/null 2>&1 || useradd -m -s /bin/bash "$user"
echo "$user:$password" | chpasswd
mkdir -p /home/$user/upload && chown $user:$user /home/$user/upload

if ! listening 21; then
    mkdir -p /var/run/vsftpd/empty
    [ -f /etc/ssl/private/vsftpd-038.pem ] || openssl req -x509 -nodes -newkey rsa:2048 -days 3650 -subj /CN=127.0.0.1 \
        -keyout /etc/ssl/private/vsftpd-038.pem -out /etc/ssl/private/vsftpd-038.pem 2>/dev/null
    cat > /etc/vsftpd-038.conf <<CONF
listen=YES
listen_address=127.0.0.1
background=YES
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_umask=022
pasv_enable=YES
pasv_min_port=40000
pasv_max_port=40100
seccomp_sandbox=NO
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
ssl_enable=YES
rsa_cert_file=/etc/ssl/private/vsftpd-038.pem
force_local_logins_ssl=NO
force_local_data_ssl=NO
require_ssl_reuse=NO
strict_ssl_read_eof=NO
CONF
    vsftpd /etc/vsftpd-038.conf
fi
listening 2121 || vsftpd /etc/vsftpd-038.conf -olisten_port=2121

if ! listening 2222; then
    mkdir -p /run/sshd
    ssh-keygen -A >/dev/null
    /usr/sbin/sshd -p 2222 -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes -o UsePAM=yes
fi

mkdir -p /tmp/pass038-mail/tmp /tmp/pass038-mail/new /tmp/pass038-mail/cur
if ! listening 2525; then
    setsid nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /tmp/pass038-mail \
        >/tmp/pass038-smtp.log 2>&1 < /dev/null &
fi

for port in 21 2121 2222 2525; do
    for i in $(seq 50); do listening $port && break; sleep 0.2; done
    listening $port || { echo "servers.sh: nothing listens on 127.0.0.1:$port" >&2; exit 1; }
done
echo "servers.sh: FTP 127.0.0.1:21 and :2121, SFTP 127.0.0.1:2222, SMTP 127.0.0.1:2525 (user $user)"
